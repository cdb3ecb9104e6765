/*
 * Binds a texture path to the material property it fills, chosen from four fixed names whose shown
 * labels equal their stored values.
 */
using System;
using UnityEngine;
using ZalbeVik.CustomAttributes;

namespace ZalbeVik
{
	[Serializable]
	public class TextureConfig 
	{
		[AssetToFilePath("贴图", "资源路径", "tex")]public string TexturePath = string.Empty;
		[StringPopup("配置名", new string[] { "_MainTex", "_BumpMap", "_Cube", "_ETex" }, new string[] { "_MainTex", "_BumpMap", "_Cube", "_ETex" })]public string SettingName = string.Empty;
	}
}
