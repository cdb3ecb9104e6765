using UnityEngine;
using OldDef;

namespace ZalbeVik
{
	public class Convertor
	{
		public static GameObject ConvertRoleBoneAsset(XYBone old)
		{
			return ConvertBone(old,null);
		}

		public static GameObject ConvertBone(XYBone old,GameObject parent)
		{
			GameObject o=new GameObject(old.Name);

			if(parent)
			{
				o.transform.parent=parent.transform;
			}

			o.transform.localPosition=old.LocalPosition;
			o.transform.localRotation=old.LocalRotation;
			o.transform.localScale=old.LocalScale;

			foreach(XYBone bone in old)
			{
				ConvertBone(bone,o);
			}

			return o;
		}

		public static MeshToBoneMapping ConvertMeshToBoneMappingAsset(XYMesh2Bone old)
		{
			MeshToBoneMapping o=ScriptableObject.CreateInstance<MeshToBoneMapping>();
			o.BonePath=old.GetBonePathList();
			return o;
		}

		public static Model ConvertModelAsset(ModelInfo old)
		{
			Model o=ScriptableObject.CreateInstance<Model>();
			o.ModelName=old.name;
			o.AnimationPath=old.animationPath;
			o.AttackFXPath=old.Attmusicpath;
			o.MeshPath=old.meshPath;
			o.Rotation=old.rotation_;
			o.SkinnedMeshBonePath=old.bonesInfoPath;
			o.FlashLight=new Vector2(old.nearDistance,old.farDistance);
			o.HitFXPath=old.Hitmusicpath;

			int count=old.TXeffect.Count;
			int i;

			if(count>0)
			{
				o.Effects=new EffectConfig[count];

				for(i=0;i<count;i++)
				{
					TXeffectInfo eff=old.TXeffect[i];
					o.Effects[i]=new EffectConfig();
					o.Effects[i].EffectAssetPath=eff.TXpath;
					o.Effects[i].Active=eff.Active;
					o.Effects[i].BindBone=eff.boneName;
					o.Effects[i].Position=eff.TXposition_;
					o.Effects[i].Rotation=eff.TXRotation_;
					o.Effects[i].Scale=eff.TXscale_;
				}
			}

			count=old.materials.Count;

			if(count>0)
			{
				o.Materials=new MaterialConfig[count];

				for(i=0;i<count;i++)
				{
					o.Materials[i]=ConvertMaterialConfig(old.materials[i]);
				}
			}

			return o;
		}

		public static MaterialConfig ConvertMaterialConfig(OldDef.MaterialInfo old)
		{
			MaterialConfig o=new MaterialConfig();
			o.MaterialPath=old.materialPath;

			int count=old.colorInfo.Count;

			if(count>0)
			{
				o.Colors=new ColorConfig[count];

				for(int i=0;i<count;i++)
				{
					o.Colors[i]=ConvertColorConfig(old.colorInfo[i]);
				}
			}

			count=old.textureInfo.Count;

			if(count>0)
			{
				o.Textures=new TextureConfig[count];

				for(int i=0;i<count;i++)
				{
					o.Textures[i]=ConvertTextureConfig(old.textureInfo[i]);
				}
			}

			count=old.transInfo.Count;

			if(count>0)
			{
				o.FloatValues=new ValueConfig[count];

				for(int i=0;i<count;i++)
				{
					o.FloatValues[i]=ConvertValueConfig(old.transInfo[i]);
				}
			}

			return o;
		}

		public static ColorConfig ConvertColorConfig(OldDef.ColorInfo old)
		{
			ColorConfig o=new ColorConfig();
			o.ColorName=old.settingName;
			o.ColorValue=new Color(old.r,old.g,old.b,old.a);
			return o;
		}

		public static TextureConfig ConvertTextureConfig(OldDef.TextureInfo old)
		{
			TextureConfig o=new TextureConfig();
			o.SettingName=old.settingName;
			o.TexturePath=old.texturePath;
			return o;
		}

		public static ValueConfig ConvertValueConfig(OldDef.TransInfo old)
		{
			ValueConfig o=new ValueConfig();
			o.CfgName=old.settingName;
			o.CfgValue=old.trans;
			return o;
		}

		public static Equip ConvertEquipAsset(OldDef.ItemResInfo old)
		{
			Equip o=ScriptableObject.CreateInstance<Equip>();
			o.EquipName=old.name;

			if(old.NewModels.Count>0)
			{
				o.Models=old.NewModels.ToArray();
			}

			return o;
		}

		public static Role ConvertRoleAsset(OldDef.RoleConfig old)
		{
			Role o=ScriptableObject.CreateInstance<Role>();

			int count=old.baseAni.animations.data.Count;

			if(count>0)
			{
				o.Animations=new AnimationConfig[count];

				for(int i=0;i<count;i++)
				{
					o.Animations[i]=new AnimationConfig();
					o.Animations[i].Name=old.baseAni.animations.data[i].name;
					o.Animations[i].ClipPath=old.baseAni.animations.data[i].path;
				}
			}

			o.ApprId=old.apprid;
			o.BackwardStepFx=old.backwardStepFx;
			count=old.baseLook.baseLook.Count;

			if(count>0)
			{
				o.BaseLook=old.baseLook.baseLook.ToArray();
			}

			o.Bone=old.roleBone;
			o.ColliderBoxOffset=old.colliderOffset;
			o.ColliderBoxSize=old.colliderBoxSize;
			o.ColliderBoxRotation=old.colliderRotation;
			o.DeadAction=old.DeadAction;
			o.EffectScale=old.TXScale;
			o.ForwardStepFx=old.forwardStepFx;
			o.HeroSkillMixingConfig.CastingAttackSkill=old.castingAttackSkill;
			o.HeroSkillMixingConfig.CastingBuffSkill=old.castingBuffSkill;
			o.HeroSkillMixingConfig.InstantBuffSkill=old.instantBuffSkill;
			o.HeroSkillMixingConfig.InstantSkill=old.instantSkill;
			o.HeroSkillMixingConfig.NormalAttack=old.normalAttack;
			o.HeroSkillMixingConfig.SpecialSkill=old.specialSkill;
			o.LeftWeaponBone=old.leftWeaponBone;
			o.NeckBone=old.neckBone;
			o.RideBone=old.rideBone;
			o.RidingHideLeftWeapon=old.isHideleftWeapon;
			o.RidingHideRightWeapon=old.isHiderightWeapon;
			o.RightWeaponBone=old.rightWeaponBone;
			o.RoleHeight=old.roleHeight;
			o.RoleName=old.name;
			o.RootBone=old.rootBone;
			o.Scale=old.scale;
			o.ShowupMusic=old.music;

			if(!string.IsNullOrEmpty(old.standAniFadeinAction))
			{
				o.StandingFadeinActions=new Role.StandingFadeinActionConfig[1];
				o.StandingFadeinActions[0]=new Role.StandingFadeinActionConfig();
				o.StandingFadeinActions[0].ActionName=old.standAniFadeinAction;
				o.StandingFadeinActions[0].Odds=old.standAniFadeinProb;
			}

			o.StandingType=(RoleStandingType)old.standType;
			o.TitleHeight=old.roleTitleHeight;
			o.UIFace=old.uiFace;
			o.WaistBone=old.waistBone;

			o.StandardMoveSpeed=old.standardMoveSpeed;
			o.StandardPlayBackSpeed=old.playBackSpeed;
			o.RideId=old.rideID;

			return o;
		}
	}
}
