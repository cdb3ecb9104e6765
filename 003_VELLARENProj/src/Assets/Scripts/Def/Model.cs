/*
 * Asset-side model definition: the mesh, animation, sound and skinning data are kept as path
 * strings with an extension filter through AssetToFilePath, alongside material and effect arrays
 * that start empty rather than null.
 */
using UnityEngine;
using ZalbeVik.CustomAttributes;

namespace ZalbeVik
{
	public class Model : ScriptableObject 
	{
		[CustomLabel("模型名称")]public string ModelName = string.Empty;
		[AssetToFilePath("Mesh资源", "资源路径", "mesh")]public string MeshPath = string.Empty;
		[AssetToFilePath("效果控制动画", "资源路径", "animation")]public string AnimationPath = string.Empty;
		[AssetToFilePath("武器挥舞音效", "资源路径", "audio")]public string AttackFXPath = string.Empty;
		[AssetToFilePath("武器击中音效", "资源路径", "audio")]public string HitFXPath = string.Empty;
		[AssetToFilePath("蒙皮数据", "资源路径", "m2b")]public string SkinnedMeshBonePath = string.Empty;
		/// <summary>
		/// New assets start turned 270 degrees about X.
		/// </summary>
		[CustomLabel("模型旋转角度，暂时只在编辑没有骨骼的角色时用到")]public Vector3 Rotation = new Vector3(270f, 0f, 0f);
		[CustomLabel("刀光相对刀柄的最近(x)和最远距离(y)")]public Vector2 FlashLight = Vector2.zero;
		[Array("材质", "材质")]public MaterialConfig[] Materials = new MaterialConfig[0];
		[Array("特效", "特效")]public EffectConfig[] Effects = new EffectConfig[0];
	}
}
