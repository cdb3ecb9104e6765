using UnityEngine;

namespace ZalbeVik
{
	public static class Defines
	{
		public static string GetAssetExt(System.Type assetType)
		{
			if(assetType==typeof(Material))
			{
				return AssetExt.Material;
			}

			if(assetType==typeof(Role))
			{
				return AssetExt.Role;
			}

			if(assetType==typeof(Model))
			{
				return AssetExt.Model;
			}

			if(assetType==typeof(Equip))
			{
				return AssetExt.Equip;
			}

			if(assetType==typeof(AnimationClip))
			{
				return AssetExt.AnimationClip;
			}

			if(assetType==typeof(AudioClip))
			{
				return AssetExt.AudioClip;
			}

			if(assetType==typeof(Mesh))
			{
				return AssetExt.Mesh;
			}

			if(assetType==typeof(Texture))
			{
				return AssetExt.Texture;
			}

			if(assetType==typeof(Texture2D))
			{
				return AssetExt.Texture;
			}

			if(assetType==typeof(GameObject))
			{
				return AssetExt.GameObject;
			}

			if(assetType==typeof(MeshToBoneMapping))
			{
				return AssetExt.MeshToBoneMapping;
			}

			if(assetType==typeof(ResourceList))
			{
				return AssetExt.ResourceList;
			}

			if(assetType==typeof(Moblie.Character))
			{
				return AssetExt.CharacterDefine;
			}

			if(assetType==typeof(Moblie.Spell))
			{
				return AssetExt.Spell;
			}

			if(assetType==typeof(TextAsset))
			{
				return AssetExt.TextAssets;
			}

			if(assetType==typeof(Moblie.BuffFx))
			{
				return AssetExt.Buff;
			}

			return assetType.ToString();
		}

		public static string GetAssetExt(Object asset)
		{
			return GetAssetExt(asset.GetType());
		}

		public static class AssetExt
		{
			public const string Material="material";

			public const string Role="role";

			public const string Model="module";

			public const string Equip="item";

			public const string AnimationClip="animation";

			public const string AudioClip="audio";

			public const string Mesh="mesh";

			public const string Texture="tex";

			public const string MeshToBoneMapping="m2b";

			public const string Bone="bone";

			public const string GameObject="go";

			public const string ResourceList="rl";

			public const string CharacterModel="mdl";

			public const string CharacterDefine="char";

			public const string Spell="spell";

			public const string TextAssets="ta";

			public const string UnityAsset="asset";

			public const string UnityPrefab="prefab";

			public const string UIPrefab="ui";

			public const string Buff="buff";
		}
	}
}
