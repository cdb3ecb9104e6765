/*
 * Role definition asset edited through custom attributes: appearance ids, sizes and speeds, bone
 * and sound paths, animation and idle-action tables, a collider box and the names of the
 * skeleton's attachment bones. Arrays default to empty and the nested config is created up front,
 * so none of these fields start null.
 */
using System.ComponentModel;
using UnityEngine;
using ZalbeVik.CustomAttributes;

namespace ZalbeVik
{
	public class Role : ScriptableObject
	{
		[CustomLabel("外观Id")]public int ApprId = 0;
		[CustomLabel("骑马的角色外观ID")]public int RideId = 0;
		[CustomLabel("骑乘时隐藏左手武器")]public bool RidingHideLeftWeapon;
		[CustomLabel("骑乘时隐藏右手武器")]public bool RidingHideRightWeapon;
		[CustomLabel("角色名称")]public string RoleName = string.Empty;
		[CustomLabel("身高")]public float RoleHeight = 0;
		[CustomLabel("头顶名称显示高度")]public float TitleHeight = 0;
		[CustomLabel("标准移动速度")]public float StandardMoveSpeed = 0;
		[CustomLabel("标准移动动画播放速率")]public float StandardPlayBackSpeed = 0;
		[AssetToFilePath("骨骼", "资源路径", "bone")]public string Bone = string.Empty;
		[CustomLabel("站立类型")]public RoleStandingType StandingType = RoleStandingType.UpRight;
		[AssetToFilePath("前进脚步音效", "资源路径", "audio")]public string ForwardStepFx = string.Empty;
		[AssetToFilePath("后退脚步音效", "资源路径", "audio")]public string BackwardStepFx = string.Empty;
		[AssetToFilePath("出现时的音效", "资源路径", "audio")]public string ShowupMusic = string.Empty;
		/// <summary>
		/// Each entry pairs an animation name with a clip path, drawn as a Name/ClipPath pair.
		/// </summary>
		[Array("角色动画", "角色动画配置，以'动画名称'->'动画文件'的方式配对")][SubDrawer( typeof( PairedPropertyAttribute ), "Name", "ClipPath" )]public AnimationConfig[] Animations = new AnimationConfig[0];
		/// <summary>
		/// Each string is a path to an asset with the item extension, picked through the file-path
		/// drawer.
		/// </summary>
		[Array("基本外观配置", "基本外观资源路径")][SubDrawer( typeof( AssetToFilePathAttribute ), "", "资源路径", "item" )]public string[] BaseLook = new string[0];
		[CustomLabel("游戏里显示的UI头像")]public string UIFace = string.Empty;
		[CustomLabel("模型缩放值")]public Vector3 Scale = Vector3.one;
		[CustomLabel("碰撞大小")]public Vector3 ColliderBoxSize = Vector3.one;
		[CustomLabel("碰撞中心偏移")]public Vector3 ColliderBoxOffset = Vector3.zero;
		/// <summary>
		/// Identity by default, so the collider box starts axis-aligned with the role.
		/// </summary>
		public Quaternion ColliderBoxRotation = Quaternion.identity;
		/// <summary>
		/// The bone-name fields default to fixed names; RideBone alone starts empty.
		/// </summary>
		[CustomLabel("根骨骼名称")]public string RootBone = "cs_root";
		[CustomLabel("颈部骨骼名称")]public string NeckBone = "cs_neck";
		[CustomLabel("腰部骨骼名称")]public string WaistBone = "cs_spine1";
		[CustomLabel("骑乘结合点骨骼名称")]public string RideBone = string.Empty;
		[CustomLabel("左手武器骨骼点名称")]public string LeftWeaponBone = "bn_handiteml";
		[CustomLabel("右手武器骨骼点名称")]public string RightWeaponBone = "bn_handitemr";
		[CustomLabel("特效缩放值")]public float EffectScale = 1.0f;
		/// <summary>
		/// Each entry pairs an action name with its play odds, drawn as an ActionName/Odds pair.
		/// </summary>
		[Array("站立随机Action")][SubDrawer( typeof( PairedPropertyAttribute ), "ActionName", "Odds" )]public StandingFadeinActionConfig[] StandingFadeinActions = new StandingFadeinActionConfig[0];
		[CustomLabel("死亡时播放的Action")]public string DeadAction = string.Empty;
		[Description("名将与职业技能的混合设置")]public HeroSkillConfig HeroSkillMixingConfig = new HeroSkillConfig();

		[System.Serializable]
		public class StandingFadeinActionConfig
		{
			[CustomLabel("Action名称")]public string ActionName = string.Empty;
			[CustomLabel("播放几率")]public float Odds = 0f;

			/// <summary>
			/// Fields take their defaults from the initializers above.
			/// </summary>
			public StandingFadeinActionConfig()
			{

			}
		}

		/// <summary>
		/// Holds one skill name string per skill category, each starting empty; an instance always
		/// exists on a new Role.
		/// </summary>
		[System.Serializable]
		public class HeroSkillConfig
		{
			[Description("普通攻击")]public string NormalAttack = string.Empty;
			[Description("瞬发技能")]public string InstantSkill = string.Empty;
			[Description("瞬发buff技能")]public string InstantBuffSkill = string.Empty;
			[Description("吟唱攻击技能")]public string CastingAttackSkill = string.Empty;
			[Description("吟唱buff技能")]public string CastingBuffSkill = string.Empty;
			[Description("特殊技能技能")]public string SpecialSkill = string.Empty;

			public HeroSkillConfig()
			{
				
			}
		}
	}
}
