/*
 * Holds one role's appearance, animation, collider, bone, sound and skill-action settings, and
 * stores them as a single RoleReference XML element. The component-model attributes on each
 * property label it for a property-grid editor. WriteXml turns the fields into attributes, lets
 * the nested look and animation objects write into the same element, and then appends one
 * AppendRole child per attached role. ReadXml reverses this; when an optional attribute is absent,
 * the field keeps its current value. CopyTo does the copying that Clone, CopyFrom and the copy
 * constructor rely on, while Same and SameRender compare two configs with different field sets.
 */
namespace OldDef
{
    using System.IO;
    using System;
    using System.Xml;
    using System.Collections.Generic;
    using System.ComponentModel;
    using UnityEngine;
    using ExceptionHelper;

    /// <summary>
    /// Overrides the XmlElement-based WriteXml and the XmlNode-based ReadXml of RoleConfigBase.
    /// ToBytesXml and the Stream constructor call WriteXml and ReadXml overloads that take a
    /// Stream.
    /// </summary>
    public class RoleConfig : RoleConfigBase
    {
        /// <summary>
        /// Format number that every WriteXml call writes as the VERSION attribute, whatever ver_
        /// holds. It is also the starting value of ver_ on new instances.
        /// </summary>
        public static readonly sbyte VERSION =1;
        /// <summary>
        /// One role attached to this role, identified by an ID and a position. It is stored as an
        /// AppendRole child element inside RoleReference, in list order.
        /// </summary>
        public class AppendRole
        {
            int roleID_;
            [DescriptionAttribute("附加角色的ID")]
            public int roleID
            {
                get { return roleID_; }
                set { roleID_ = value; }
            }
            Vector3 postion_ = Vector3.zero;
            [DescriptionAttribute("附加角色的相对位置")]
            public Vector3 postion
            {
                get { return postion_; }
                set { postion_ = value; }
            }
            
            /// <summary>
            /// Adds a new AppendRole element under xmlelem, with the ID and the three position
            /// components as separate attributes. These attribute names must stay identical to the
            /// ones ReadXmlElement looks up.
            /// </summary>
            public void WriteXml(XmlElement xmlelem, XmlDocument xmldoc)
            {
                XmlElement xmlelem2 = xmldoc.CreateElement("", "AppendRole", "");

                xmlelem2.SetAttribute("roleID_", roleID_.ToString());
                xmlelem2.SetAttribute("postion_x", postion_.x.ToString());
                xmlelem2.SetAttribute("postion_y", postion_.y.ToString());
                xmlelem2.SetAttribute("postion_z", postion_.z.ToString());

                xmlelem.AppendChild(xmlelem2);
            }

            /// <summary>
            /// Reads the first AppendRole child of xmlnode. If there is none, SelectSingleNode
            /// yields null, and ReadXmlElement throws NullReferenceException when it touches
            /// Attributes.
            /// </summary>
            public static AppendRole ReadXml(XmlNode xmlnode)
            {
                return ReadXmlElement(xmlnode.SelectSingleNode("AppendRole"));
            }

            /// <summary>
            /// Builds an AppendRole from one element. A missing roleID_ leaves the ID at 0, and a
            /// missing postion_x leaves the position at Vector3.zero. Once postion_x is present,
            /// postion_y and postion_z must be present too, or the Value access throws. A malformed
            /// number makes int.Parse or float.Parse throw FormatException.
            /// </summary>
            internal static AppendRole ReadXmlElement(XmlNode xmlnode2)
            {
                AppendRole destAppendRole = new AppendRole();

                if(xmlnode2.Attributes["roleID_"] != null)
                {
                    destAppendRole.roleID_ = int.Parse(xmlnode2.Attributes["roleID_"].Value);
                }

                if(xmlnode2.Attributes["postion_x"] != null)
                {
                    // postion_ is a struct field, so assigning its components writes straight into
                    // the vector stored in destAppendRole.
                    destAppendRole.postion_.x = float.Parse(xmlnode2.Attributes["postion_x"].Value);
                    destAppendRole.postion_.y = float.Parse(xmlnode2.Attributes["postion_y"].Value);
                    destAppendRole.postion_.z = float.Parse(xmlnode2.Attributes["postion_z"].Value);
                }

                return destAppendRole;
            }

            /// <summary>
            /// Compares position and ID; the position uses Unity's Vector3 ==, which treats vectors
            /// a tiny distance apart as equal. A null target is reported as different rather than
            /// throwing.
            /// </summary>
            public bool Same(AppendRole target)
            {
                if(target == null)
                {
                    return false;
                }

                return (target.postion_ == postion_ &&
                    target.roleID_ == roleID_);
                    
            }

            /// <summary>
            /// Copies both fields into a fresh instance; Vector3 is a value type, so the copy owns
            /// its position. source must not be null, since its fields are read without a check.
            /// </summary>
            public static AppendRole Clone(AppendRole source)
            {
                AppendRole destAppendRole = new AppendRole();
                destAppendRole.roleID_ = source.roleID_;
                destAppendRole.postion_ = source.postion_;

                return destAppendRole;
            }
        }

        /// <summary>
        /// Attached roles, written in list order as AppendRole children. Same and SameRender
        /// compare them index by index, so two lists with the same entries in a different order
        /// count as different.
        /// </summary>
        List<AppendRole> Role_list_ = new List<AppendRole>();
        [DescriptionAttribute("附加角色")]
        public List<AppendRole> Role_list
        {
            get{return Role_list_;}
            set{Role_list_ = value;}
        }

        /// <summary>
        /// ReadXml requires the apprid attribute and throws when it is absent. Same and CopyTo
        /// include this field; SameRender leaves it out.
        /// </summary>
        int apprid_;
        [DescriptionAttribute("外观ID")]
        public int apprid
        {
            get { return apprid_; }
            set { apprid_ = value; }
        }

        string uiFace_ = string.Empty;
        [DescriptionAttribute("UI头像")]
        public string uiFace
        {
            get { return uiFace_; }
            set { uiFace_ = value; }
        }

        int rideID_ = 0;
        [DescriptionAttribute("骑马的角色外观ID")]
        public int rideID
        {
            get { return rideID_; }
            set { rideID_ = value; }
        }

        float TXScale_ = 1.0f;
        [DescriptionAttribute("角色特效的缩放")]
        public float TXScale
        {
            get { return TXScale_; }
            set { TXScale_ = value; }
        }

        /// <summary>
        /// Starts at VERSION. ReadXml replaces it with the VERSION attribute from the file, so a
        /// loaded config reports the number it was saved with, whereas WriteXml always writes the
        /// current VERSION.
        /// </summary>
        sbyte ver_ = VERSION;
        [Browsable(false)]
        public sbyte Ver
        {
            get { return ver_; }
            set { ver_ = value; }
        }

        string name_ = string.Empty;
        [DescriptionAttribute("角色名称")]
        public string name
        {
            get { return name_; }
            // Lowercases every assigned value, so "HeroA" is stored as "heroa". Assigning null
            // throws NullReferenceException from ToLower.
            set { name_ = value.ToLower(); }
        }
        /// <summary>
        /// Per-axis scale, persisted as scale_x, scale_y and scale_z. editScale refers to this
        /// field by the name "scale", so renaming it means updating that string as well.
        /// </summary>
        public Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);

        string roleBone_ = string.Empty;
        [DescriptionAttribute("骨骼路径，可直接将右侧骨骼文件名复制过来即可")]
        public string roleBone
        {
            get { return roleBone_; }
            // Lowercases like name, so stored bone paths are always lowercase, and assigning null
            // throws.
            set { roleBone_ = value.ToLower(); }
        }

        /// <summary>
        /// Readonly, so this instance lives as long as the config. ReadXml and CopyTo fill it in
        /// place rather than swapping in a new object.
        /// </summary>
        readonly RoleLook baseLook_ = new RoleLook();

        [Browsable(false)]
        public RoleLook baseLook
        {
            get { return baseLook_; }
        }
        readonly RoleBaseAni baseAni_ = new RoleBaseAni();
        [Browsable(false)]
        public RoleBaseAni baseAni
        {
            get { return baseAni_; }
        }


        XYVector3 editScale_;
        [DescriptionAttribute("大小缩放值")]
        public XYVector3 editScale
        {
            // Built on first read from this instance and the member name "scale", then reused on
            // later reads. The string must match the Vector3 field above.
            get { if (editScale_ == null) { editScale_ = new XYVector3(this, "scale"); } return editScale_; }
            set { editScale_ = value; }
        }

        [CategoryAttribute("移动速率，")]
        [DescriptionAttribute("角色默认移动速度")]
        public float standardMoveSpeed
        {
            get { return standardMoveSpeed_; }
            set { standardMoveSpeed_ = value; }
        }
        float standardMoveSpeed_ = 3.0f;

        [CategoryAttribute("移动速率，")]
        [DescriptionAttribute("在默认移动速度下，移动动画的播放速率，1.0是正常速度")]
        public float playBackSpeed
        {
            get { return playBackSpeed_; }
            set { playBackSpeed_ = value; }
        }
        float playBackSpeed_ = 1.0f;

        /// <summary>
        /// Written and read as a plain float; nothing in this class keeps it between 0 and 1.
        /// </summary>
        [DescriptionAttribute("随机站立动作的播放几率, 0.000 - 1.000")]
        public float standAniFadeinProb { get; set; }

        [DescriptionAttribute("随机站立动作的控制Action，可直接将action文件名复制过来即可")]
        public string standAniFadeinAction
        {
            get { return standAniFadeinAction_; }
            set { standAniFadeinAction_ = value; }
        }
        string standAniFadeinAction_ = string.Empty;

        [CategoryAttribute("碰撞，")]
        [DescriptionAttribute("碰撞盒的尺寸，本数据应通过ModuleViewer里进行直观的设置")]
        public XYVector3 editColliderBoxSize
        {
            // Lazily built like editScale, but bound to the member name "colliderBoxSize", which
            // must match the public field declared below.
            get { if (editColliderBoxSize_ == null) { editColliderBoxSize_ = new XYVector3(this, "colliderBoxSize"); } return editColliderBoxSize_; }
            set { editColliderBoxSize_ = value; }
        }
        XYVector3 editColliderBoxSize_;

        [CategoryAttribute("碰撞，")]
        [DescriptionAttribute("碰撞盒的偏移量，本数据应通过ModuleViewer里进行直观的设置")]
        public XYVector3 editColliderOffset
        {
            // Lazily built like editScale, but bound to the member name "colliderOffset", which
            // must match the public field declared below.
            get { if (editColliderOffset_ == null) { editColliderOffset_ = new XYVector3(this, "colliderOffset"); } return editColliderOffset_; }
            set { editColliderOffset_ = value; }
        }
        XYVector3 editColliderOffset_;

        /// <summary>
        /// Collider size, offset and rotation are plain public fields, persisted per component.
        /// Same compares them and CopyTo copies them, but SameRender ignores them.
        /// </summary>
        public Vector3 colliderBoxSize = new Vector3(1.0f, 1.0f, 1.0f);
        public Vector3 colliderOffset = Vector3.zero;
        /// <summary>
        /// Stored as four raw quaternion components, collider_rotation_x through _w. ReadXml
        /// assigns each component it finds and does not renormalize the result.
        /// </summary>
        public Quaternion colliderRotation = Quaternion.identity;

        [DescriptionAttribute("骑乘高度，影响角色骑乘顶端文字的显示高度")]
        public float roleHeight
        {
            get { return roleHeight_; }
            set { roleHeight_ = value; }
        }
        float roleHeight_ = 2.0f;

        [DescriptionAttribute("角色半径，影响选中特效圈的大小")]
        public float roleRadius
        {
            get { return roleRadius_; }
            set { roleRadius_ = value; }
        }
        float roleRadius_ = 0.8f;

        /// <summary>
        /// Persisted as its int value under the standtype attribute, so Creep is written as "3".
        /// ReadXml casts whatever integer it finds without checking that it names one of these
        /// members.
        /// </summary>
        public enum StandType
        {
            UpRight = 1,//直立行走
            SemiUpRight = 2,//半直立行走
            Creep = 3,//爬行
        }

        StandType standType_ = StandType.UpRight;
        [DescriptionAttribute("角色站立方式，UpRight:直立行走；SemiUpRight：半直立行走；Creep：爬行；")]
        public StandType standType
        {
            get { return standType_; }
            set { standType_ = value; }
        }

        string leftWeaponBone_ = string.Empty;
        [CategoryAttribute("骨骼相关，")]
        [DescriptionAttribute("左手武器绑定点骨骼名称")]
        public string leftWeaponBone
        {
            get { return leftWeaponBone_; }
            set { leftWeaponBone_ = value; }
        }
        string rightWeaponBone_ = string.Empty;
        [CategoryAttribute("骨骼相关，")]
        [DescriptionAttribute("右手武器绑定点骨骼名称")]
        public string rightWeaponBone
        {
            get { return rightWeaponBone_; }
            set { rightWeaponBone_ = value; }
        }

        string rootBone_ = string.Empty;
        [CategoryAttribute("骨骼相关，")]
        [DescriptionAttribute("根骨骼名称")]
        public string rootBone
        {
            get { return rootBone_; }
            set { rootBone_ = value; }
        }

        string rideBone_ = string.Empty;
        [CategoryAttribute("骨骼相关，")]
        [DescriptionAttribute("角色骑马的骨骼名称")]
        public string rideBone
        {
            get { return rideBone_; }
            set { rideBone_ = value; }
        }

        string waistBone_ = string.Empty;
        [CategoryAttribute("骨骼相关，")]
        [DescriptionAttribute("腰部骨骼名称")]
        public string waistBone
        {
            get { return waistBone_; }
            set { waistBone_ = value; }
        }

        string neckBone_ = string.Empty;
        [CategoryAttribute("骨骼相关，")]
        [DescriptionAttribute("颈部骨骼名称")]
        public string neckBone
        {
            get { return neckBone_; }
            set { neckBone_ = value; }
        }

        Vector2 tstr_ = Vector2.zero;
        [TypeConverter(typeof (ExpandableObjectConverter))]
        public Vector2 tstr
        {
            get { return tstr_; }
            set { tstr_ = value; }
        }
        #region 新增配置
        bool isglow_;
        [DescriptionAttribute("以下为新增配置-----------------辉光")]
        public bool isglow
        {
            get { return isglow_; }
            set { isglow_ = value; }
        }

        [DescriptionAttribute("马上隐藏左手武器")]
        public bool isHideleftWeapon { get; set; }

        [DescriptionAttribute("马上隐藏右手武器")]
        public bool isHiderightWeapon { get; set; }


        [DescriptionAttribute("怪物音乐")]
        public string music
        {
            get { return music_; }
            set { music_ = value; }
        }
        string music_ = string.Empty;

        [DescriptionAttribute("死亡效果")]
        public string DeadAction
        {
            get { return DeadAction_; }
            set { DeadAction_ = value; }
        }

        string DeadAction_ = string.Empty;
        /// <summary>
        /// Persisted as effecthitpoint_x, _y and _z. Both comparisons include it, and CopyTo copies
        /// it.
        /// </summary>
        public Vector3 EffectHitPoint = Vector3.zero;

        public string woundAction = string.Empty;

        [DescriptionAttribute("前进脚步声")]
        [CategoryAttribute("音效，")]
        public string forwardStepFx
        {
            get { return forwardStepFx_; }
            set { forwardStepFx_ = value; }
        }
        string forwardStepFx_ = string.Empty;


        [DescriptionAttribute("后退脚步声")]
        [CategoryAttribute("音效，")]
        public string backwardStepFx
        {
            get { return backwardStepFx_; }
            set { backwardStepFx_ = value; }
        }
        string backwardStepFx_ = string.Empty;

        #endregion
        [CategoryAttribute("普通攻击")]
        public string normalAttack
        {
            get { return normalAttack_; }
            set { normalAttack_ = value; }
        }

        string normalAttack_ = string.Empty;
        [CategoryAttribute("瞬发技能")]
        public string instantSkill
        {
            get { return instantSkill_; }
            set { instantSkill_ = value; }
        }
        string instantSkill_ = string.Empty;

        [CategoryAttribute("瞬发buff技能")]
        public string instantBuffSkill
        {
            get { return instantBuffSkill_; }
            set { instantBuffSkill_ = value; }
        }
        string instantBuffSkill_ = string.Empty;

        [CategoryAttribute("吟唱技能")]
        public string castingAttackSkill
        {
            get { return castingAttackSkill_; }
            set { castingAttackSkill_ = value; }
        }
        string castingAttackSkill_ = string.Empty;

        [CategoryAttribute("吟唱buff技能")]
        public string castingBuffSkill
        {
            get { return castingBuffSkill_; }
            set { castingBuffSkill_ = value; }
        }
        string castingBuffSkill_ = string.Empty;

        [CategoryAttribute("特殊技能")]
        public string specialSkill
        {
            get { return specialSkill_; }
            set { specialSkill_ = value; }
        }
        string specialSkill_ = string.Empty;

        [DescriptionAttribute("角色头顶血条高度，影响角色顶端文字的显示高度")]
        public float roleTitleHeight { get; set; }

        /// <summary>
        /// Maps a numeric skill type to one of the six action strings: 1 gives normalAttack_, 2
        /// instantSkill_, 3 instantBuffSkill_, 4 castingAttackSkill_, 5 castingBuffSkill_ and 6
        /// specialSkill_. Any other value, such as 0, 7 or a negative number, falls through to
        /// string.Empty. For example, type 4 returns castingAttackSkill_.
        /// </summary>
        public string GetSkillActionBySkillType(Int16 type)
        {
            switch (type)
            {
                default:break;
                case 1:
                    return normalAttack_;
                case 2:
                    return instantSkill_;
                case 3:
                    return instantBuffSkill_;
                case 4:
                    return castingAttackSkill_;
                case 5:
                    return castingBuffSkill_;
                case 6:
                    return specialSkill_;                    
            }
            return string.Empty;
        }

        /// <summary>
        /// Leaves every field at its initializer. The file and stream constructors chain here
        /// before they load.
        /// </summary>
        public RoleConfig()
        {
        }

        /// <summary>
        /// Loads from the file path resName through ReadFromResource9Z. A missing file makes
        /// FileStream throw, so construction fails.
        /// </summary>
        public RoleConfig(string resName):this()
        {
            ReadFromResource9Z(resName);
        }

        /// <summary>
        /// Loads from an already-open stream through the ReadXml overload that takes a Stream.
        /// </summary>
        public RoleConfig(Stream input):this()
        {
            ReadXml(input);
        }

        /// <summary>
        /// Field initializers still run, and CopyFrom then overwrites the fields from other. A null
        /// other leaves the default values in place.
        /// </summary>
        public RoleConfig(RoleConfig other)
        {
            CopyFrom(other);
        }
        
        /// <summary>
        /// Writes every persisted setting as an attribute of a new RoleReference element. It then
        /// lets baseLook_ and baseAni_ write into that element and appends the attached roles.
        /// Floats use float.ToString, which is the form ReadXml's float.Parse reads back.
        /// </summary>
        override public void WriteXml(System.Xml.XmlElement xmlelemt, System.Xml.XmlDocument xmldoc)
        {
            // The element is filled completely and only attached to xmlelemt on the last line.
            XmlElement xmlelem = xmldoc.CreateElement("", "RoleReference", "");
 
            xmlelem.SetAttribute("apprid", apprid.ToString());
            xmlelem.SetAttribute("uiFace", uiFace);
            xmlelem.SetAttribute("DeadAction", DeadAction);

            xmlelem.SetAttribute("rideID", rideID.ToString());
            xmlelem.SetAttribute("TXScale_", TXScale_.ToString());

            // Writes the class constant rather than ver_, widened to Int16 so ToString yields its
            // decimal number.
            xmlelem.SetAttribute("VERSION", Convert.ToInt16(VERSION).ToString());
            xmlelem.SetAttribute("name", name);
            xmlelem.SetAttribute("roleBone",roleBone.ToLower());

            xmlelem.SetAttribute("scale_x", scale.x.ToString());
            xmlelem.SetAttribute("scale_y", scale.y.ToString());
            xmlelem.SetAttribute("scale_z", scale.z.ToString());

            xmlelem.SetAttribute("standardmovespeed", standardMoveSpeed.ToString());
            xmlelem.SetAttribute("playbackspeed", playBackSpeed.ToString());

            xmlelem.SetAttribute("standanifadeinprob", standAniFadeinProb.ToString());
            xmlelem.SetAttribute("standanifadeinaction", standAniFadeinAction);

            xmlelem.SetAttribute("collider_size_x", colliderBoxSize.x.ToString());
            xmlelem.SetAttribute("collider_size_y", colliderBoxSize.y.ToString());
            xmlelem.SetAttribute("collider_size_z", colliderBoxSize.z.ToString());

            xmlelem.SetAttribute("collider_offset_x", colliderOffset.x.ToString());
            xmlelem.SetAttribute("collider_offset_y", colliderOffset.y.ToString());
            xmlelem.SetAttribute("collider_offset_z", colliderOffset.z.ToString());

            xmlelem.SetAttribute("effecthitpoint_x", EffectHitPoint.x.ToString());
            xmlelem.SetAttribute("effecthitpoint_y", EffectHitPoint.y.ToString());
            xmlelem.SetAttribute("effecthitpoint_z", EffectHitPoint.z.ToString());

            xmlelem.SetAttribute("collider_rotation_x", colliderRotation.x.ToString());
            xmlelem.SetAttribute("collider_rotation_y", colliderRotation.y.ToString());
            xmlelem.SetAttribute("collider_rotation_z", colliderRotation.z.ToString());
            xmlelem.SetAttribute("collider_rotation_w", colliderRotation.w.ToString());

            xmlelem.SetAttribute("roleheight", roleHeight.ToString());
            xmlelem.SetAttribute("roleTitleHeight", roleTitleHeight.ToString());

            xmlelem.SetAttribute("roleradius", roleRadius.ToString());

            // Written as its integer value, for example UpRight as "1".
            xmlelem.SetAttribute("standtype", ((int)standType).ToString());

            // Bone names are lowercased on write, whatever case their setters received.
            xmlelem.SetAttribute("leftweaponbone", leftWeaponBone_.ToLower());

            xmlelem.SetAttribute("rightweaponbone", rightWeaponBone_.ToLower());

            xmlelem.SetAttribute("rootBone", rootBone_.ToLower());

            xmlelem.SetAttribute("rideBone", rideBone_.ToLower());

            // bool.ToString produces "True" or "False", which bool.Parse in ReadXml accepts.
            xmlelem.SetAttribute("isglow", isglow_.ToString());

            xmlelem.SetAttribute("isHideleftWeapon", isHideleftWeapon.ToString());

            xmlelem.SetAttribute("isHiderightWeapon", isHiderightWeapon.ToString());

            xmlelem.SetAttribute("music", music);

            xmlelem.SetAttribute("waistBone", waistBone_.ToLower());
            xmlelem.SetAttribute("neckBone", neckBone_.ToLower());
            xmlelem.SetAttribute("forwardStepFx", forwardStepFx_);
            xmlelem.SetAttribute("backwardStepFx", backwardStepFx_);

            xmlelem.SetAttribute("normalAttack", normalAttack);
            xmlelem.SetAttribute("instantSkill", instantSkill);
            xmlelem.SetAttribute("instantBuffSkill", instantBuffSkill);
            xmlelem.SetAttribute("castingAttackSkill", castingAttackSkill);
            xmlelem.SetAttribute("castingBuffSkill", castingBuffSkill);
            xmlelem.SetAttribute("specialSkill", specialSkill);

            // Both nested objects write into the same RoleReference element, so ReadXml has to
            // hand them that same node.
            baseLook_.WriteXml(xmlelem, xmldoc);
            baseAni_.WriteXml(xmlelem, xmldoc);

            // The count goes in as an attribute ahead of the AppendRole children; ReadXml uses it
            // as an upper limit on how many children it reads.
            xmlelem.SetAttribute("Role_list_Count", Role_list_.Count.ToString());
            for(int index = 0; index < Role_list_.Count; ++ index)
            {
                Role_list_[index].WriteXml(xmlelem, xmldoc);
            }

            xmlelemt.AppendChild(xmlelem);
        }
        
        /// <summary>
        /// Reads a RoleReference child of xmlnode into this instance. Optional attributes that are
        /// absent leave the current values alone, so reading into a used instance mixes old and new
        /// data.
        /// </summary>
        override public void ReadXml(System.Xml.XmlNode xmlnode)
        {
            // Rebinds xmlnode to the RoleReference child. If that child does not exist, the next
            // line throws NullReferenceException.
            xmlnode = xmlnode.SelectSingleNode("RoleReference");
            // apprid, VERSION, name and roleBone are read without a presence check, so a file
            // lacking any of them throws. Every other attribute is optional.
            apprid = int.Parse(xmlnode.Attributes["apprid"].Value);

            if (xmlnode.Attributes["uiFace"] != null)
            {
                // Some branches assign backing fields and others assign properties. Among the
                // properties, only the name and roleBone setters change the value, by lowercasing
                // it.
                uiFace_ = xmlnode.Attributes["uiFace"].Value;
            }

            if (xmlnode.Attributes["DeadAction"] != null)
            {
                DeadAction = xmlnode.Attributes["DeadAction"].Value;
            }
                
            if (xmlnode.Attributes["rideID"] != null)
            {
                rideID = int.Parse(xmlnode.Attributes["rideID"].Value);
            }

            if (xmlnode.Attributes["TXScale_"] != null)
            {
                TXScale_ = float.Parse(xmlnode.Attributes["TXScale_"].Value);
            }

            if (xmlnode.Attributes["isglow"] != null)
            {
                isglow_ = bool.Parse(xmlnode.Attributes["isglow"].Value);
            }

            if (xmlnode.Attributes["isHideleftWeapon"] != null)
            {
                isHideleftWeapon = bool.Parse(xmlnode.Attributes["isHideleftWeapon"].Value);
            }

            if (xmlnode.Attributes["isHiderightWeapon"] != null)
            {
                isHiderightWeapon = bool.Parse(xmlnode.Attributes["isHiderightWeapon"].Value);
            }

            if (xmlnode.Attributes["music"] != null)
            {
                music = xmlnode.Attributes["music"].Value;
            }
            
            // sbyte.Parse throws OverflowException for values outside -128 to 127.
            ver_ = sbyte.Parse(xmlnode.Attributes["VERSION"].Value);
            // Both values pass through lowercasing setters, so "Hero" in the file is stored as
            // "hero".
            name = xmlnode.Attributes["name"].Value;
            roleBone = xmlnode.Attributes["roleBone"].Value;

            // Each axis is optional on its own, so a file with only scale_y changes y and keeps x
            // and z at their current values, which is 1 on a fresh instance.
            if (xmlnode.Attributes["scale_x"] != null)
            {
                scale.x = float.Parse(xmlnode.Attributes["scale_x"].Value);
            }
            if (xmlnode.Attributes["scale_y"] != null)
            {
                scale.y = float.Parse(xmlnode.Attributes["scale_y"].Value);
            }
            if (xmlnode.Attributes["scale_z"] != null)
            {
                scale.z = float.Parse(xmlnode.Attributes["scale_z"].Value);
            }

            if (xmlnode.Attributes["standardmovespeed"] != null)
            {
                standardMoveSpeed = float.Parse(xmlnode.Attributes["standardmovespeed"].Value);
            }
            if (xmlnode.Attributes["playbackspeed"] != null)
            {
                playBackSpeed = float.Parse(xmlnode.Attributes["playbackspeed"].Value);
            }

            if (xmlnode.Attributes["standanifadeinprob"] != null)
            {
                standAniFadeinProb = float.Parse(xmlnode.Attributes["standanifadeinprob"].Value);
            }
            if (xmlnode.Attributes["standanifadeinaction"] != null)
            {
                standAniFadeinAction = xmlnode.Attributes["standanifadeinaction"].Value;
            }

            if (xmlnode.Attributes["collider_size_x"] != null)
            {
                colliderBoxSize.x = float.Parse(xmlnode.Attributes["collider_size_x"].Value);
            }
            if (xmlnode.Attributes["collider_size_y"] != null)
            {
                colliderBoxSize.y = float.Parse(xmlnode.Attributes["collider_size_y"].Value);
            }
            if (xmlnode.Attributes["collider_size_z"] != null)
            {
                colliderBoxSize.z = float.Parse(xmlnode.Attributes["collider_size_z"].Value);
            }

            if (xmlnode.Attributes["collider_offset_x"] != null)
            {
                colliderOffset.x = float.Parse(xmlnode.Attributes["collider_offset_x"].Value);
            }
            if (xmlnode.Attributes["collider_offset_y"] != null)
            {
                colliderOffset.y = float.Parse(xmlnode.Attributes["collider_offset_y"].Value);
            }
            if (xmlnode.Attributes["collider_offset_z"] != null)
            {
                colliderOffset.z = float.Parse(xmlnode.Attributes["collider_offset_z"].Value);
            }

            if (xmlnode.Attributes["collider_rotation_x"] != null)
            {
                colliderRotation.x = float.Parse(xmlnode.Attributes["collider_rotation_x"].Value);
            }
            if (xmlnode.Attributes["collider_rotation_y"] != null)
            {
                colliderRotation.y = float.Parse(xmlnode.Attributes["collider_rotation_y"].Value);
            }
            if (xmlnode.Attributes["collider_rotation_z"] != null)
            {
                colliderRotation.z = float.Parse(xmlnode.Attributes["collider_rotation_z"].Value);
            }
            if (xmlnode.Attributes["collider_rotation_w"] != null)
            {
                colliderRotation.w = float.Parse(xmlnode.Attributes["collider_rotation_w"].Value);
            }

            if (xmlnode.Attributes["roleheight"] != null)
            {
                roleHeight = float.Parse(xmlnode.Attributes["roleheight"].Value);
            }
            
            if (xmlnode.Attributes["roleTitleHeight"] != null)
            {
                roleTitleHeight = float.Parse(xmlnode.Attributes["roleTitleHeight"].Value);
            }

            if (xmlnode.Attributes["roleradius"] != null)
            {
                roleRadius = float.Parse(xmlnode.Attributes["roleradius"].Value);
            }

            if (xmlnode.Attributes["standtype"] != null)
            {
                // Any integer parses here; for example, 7 becomes an undefined StandType value.
                standType = (StandType)int.Parse(xmlnode.Attributes["standtype"].Value);
            }

            // Bone names are lowercased on read, matching what WriteXml writes.
            if (xmlnode.Attributes["leftweaponbone"] != null)
            {
                leftWeaponBone_ = xmlnode.Attributes["leftweaponbone"].Value.ToLower();
            }

            if (xmlnode.Attributes["rightweaponbone"] != null)
            {
                rightWeaponBone_ = xmlnode.Attributes["rightweaponbone"].Value.ToLower();
            }


            if (xmlnode.Attributes["rootBone"] != null)
            {
                rootBone_ = xmlnode.Attributes["rootBone"].Value.ToLower();
            }

            if (xmlnode.Attributes["rideBone"] != null)
            {
                rideBone_ = xmlnode.Attributes["rideBone"].Value.ToLower();
            }

            if (xmlnode.Attributes["waistBone"] != null)
            {
                waistBone_ = xmlnode.Attributes["waistBone"].Value.ToLower();
            }

            if (xmlnode.Attributes["neckBone"] != null)
            {
                neckBone_ = xmlnode.Attributes["neckBone"].Value.ToLower();
            }

            if (xmlnode.Attributes["forwardStepFx"] != null)
            {
                forwardStepFx_ = xmlnode.Attributes["forwardStepFx"].Value;
            }


            if (xmlnode.Attributes["backwardStepFx"] != null)
            {
                backwardStepFx_ = xmlnode.Attributes["backwardStepFx"].Value;
            }

            if (xmlnode.Attributes["effecthitpoint_x"] != null)
            {
                EffectHitPoint.x = float.Parse(xmlnode.Attributes["effecthitpoint_x"].Value);
            }
            if (xmlnode.Attributes["effecthitpoint_y"] != null)
            {
                EffectHitPoint.y = float.Parse(xmlnode.Attributes["effecthitpoint_y"].Value);
            }
            if (xmlnode.Attributes["effecthitpoint_z"] != null)
            {
                EffectHitPoint.z = float.Parse(xmlnode.Attributes["effecthitpoint_z"].Value);
            }

            if (xmlnode.Attributes["normalAttack"] != null)
            {
                normalAttack = xmlnode.Attributes["normalAttack"].Value;
            }

            if (xmlnode.Attributes["instantSkill"] != null)
            {
                instantSkill = xmlnode.Attributes["instantSkill"].Value;
            }

            if (xmlnode.Attributes["instantBuffSkill"] != null)
            {
                instantBuffSkill = xmlnode.Attributes["instantBuffSkill"].Value;
            }

            if (xmlnode.Attributes["castingAttackSkill"] != null)
            {
                castingAttackSkill = xmlnode.Attributes["castingAttackSkill"].Value;
            }

            if (xmlnode.Attributes["castingBuffSkill"] != null)
            {
                castingBuffSkill = xmlnode.Attributes["castingBuffSkill"].Value;
            }

            if (xmlnode.Attributes["specialSkill"] != null)
            {
                specialSkill = xmlnode.Attributes["specialSkill"].Value;
            }

            // The nested objects read from the same RoleReference node they wrote into.
            baseLook_.ReadXml(xmlnode);
            baseAni_.ReadXml(xmlnode);

            // Role entries are added after any already held in Role_list_; on a fresh instance
            // that list starts empty.
            int count = 0;
            if (xmlnode.Attributes["Role_list_Count"] != null)
            {
                count = int.Parse(xmlnode.Attributes["Role_list_Count"].Value);
                XmlNodeList appendNodes = xmlnode.SelectNodes("AppendRole");
                // Reads at most the declared count and at most the number of AppendRole children
                // present. A count of 3 with two children reads two, and a count of 1 with two
                // children reads one.
                for(int index = 0; index < count && index < appendNodes.Count; ++ index)
                {
                    Role_list_.Add(AppendRole.ReadXmlElement(appendNodes[index]));
                }
            }
        }
        
        /// <summary>
        /// Serializes through the WriteXml overload that takes a Stream, into an in-memory buffer.
        /// ToArray returns only the bytes written, even after the using block disposes the stream.
        /// </summary>
        public byte[] ToBytesXml()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                WriteXml(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Opens resName as an ordinary file, read-only, and parses it through the ReadXml overload
        /// that takes a Stream. FileStream throws if the path does not exist.
        /// </summary>
        public void ReadFromResource9Z(string resName)
        {
            using (Stream stream = new FileStream(resName, FileMode.Open, FileAccess.Read))
            {
                if (stream != null)
                {
                    ReadXml(stream);
                }
            }
        }

        /// <summary>
        /// Builds a relative path from the appearance ID; for example, 1024 gives
        /// res\module\role\1024.role, resolved against the current working directory.
        /// </summary>
        public void Read(int roleAppearanceId)
        {
            ReadFromResource9Z(string.Format("res\\module\\role\\{0}.role",roleAppearanceId.ToString()));
        }

        /// <summary>
        /// Compares a subset of settings. It leaves out apprid, uiFace, DeadAction, music, isglow,
        /// the weapon-hiding flags, ver_, the collider fields, roleHeight, roleTitleHeight,
        /// roleRadius and standType. Null gives false and the same instance gives true.
        /// </summary>
        public bool SameRender(RoleConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }
            // A difference in list length decides the result before any entry is examined.
            if (other.Role_list_.Count != Role_list_.Count)
            {
                return false;
            }

            for (int index = 0; index < Role_list_.Count;++index )
            {
                if (Role_list_[index] == null)
                {
                    Role_list_.RemoveAt(index);
                        
                    continue;
                }

                if (other.Role_list_[index] == null)
                    {
                        other.Role_list_.RemoveAt(index);
                        
                        continue;
                    }

                if (!Role_list_[index].Same(other.Role_list_[index]))
                    {
                        return false;
                    }
            }

            // name and roleBone are compared ignoring case; the other strings are compared
            // exactly, so bone names differing only in case count as different.
            return (tstr_ == other.tstr_ && leftWeaponBone_ == other.leftWeaponBone_ && neckBone_ == other.neckBone_ && backwardStepFx_ == other.backwardStepFx_ && forwardStepFx_ == other.forwardStepFx_ && rideBone_ == other.rideBone_ && rightWeaponBone_ == other.rightWeaponBone_ && rootBone_ == other.rootBone_
                    && waistBone_ == other.waistBone_ && rideID_ == other.rideID_
                    && TXScale_ == other.TXScale_  && scale == other.scale
                    && standardMoveSpeed_ == other.standardMoveSpeed_
                    && playBackSpeed_ == other.playBackSpeed_ 
                    && standAniFadeinProb == other.standAniFadeinProb
                    && standAniFadeinAction == other.standAniFadeinAction
                    && string.Compare(name_,other.name,true) == 0
                    && string.Compare(roleBone_,other.roleBone_,true) == 0
                    && baseLook_.Same(other.baseLook)
                    && baseAni_.Same(other.baseAni) && EffectHitPoint == other.EffectHitPoint && normalAttack == other.normalAttack && instantSkill == other.instantSkill && instantBuffSkill == other.instantBuffSkill && castingAttackSkill == other.castingAttackSkill && castingBuffSkill == other.castingBuffSkill && specialSkill == other.specialSkill );
        }

        /// <summary>
        /// Compares the attached roles in order, then the scalar fields, the nested look and
        /// animation, and the skill strings. Unlike SameRender, it also checks apprid, the flags,
        /// ver_, the collider fields and the size fields.
        /// </summary>
        public bool Same(RoleConfig other)
        {

            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            if (other.Role_list_.Count != Role_list_.Count)
            {
                return false;
            }

            for (int index = 0; index < Role_list_.Count;++index )
            {
                if (Role_list_[index] == null)
                {
                    Role_list_.RemoveAt(index);
                        
                    continue;
                }

                if (other.Role_list_[index] == null)
                {
                    other.Role_list_.RemoveAt(index);
                        
                    continue;
                }

                if (!Role_list_[index].Same(other.Role_list_[index]))
                {
                    return false;
                }
            }

            return (tstr_ == other.tstr_ && leftWeaponBone_ == other.leftWeaponBone_ && neckBone_ == other.neckBone_ && backwardStepFx_ == other.backwardStepFx_ && forwardStepFx_ == other.forwardStepFx_ && rideBone_ == other.rideBone_ && rightWeaponBone_ == other.rightWeaponBone_ && rootBone_ == other.rootBone_ 
                && waistBone_ == other.waistBone_ && apprid_ == other.apprid
                && DeadAction == other.DeadAction
                && isglow_ == other.isglow
                && isHideleftWeapon == other.isHideleftWeapon && isHiderightWeapon == other.isHiderightWeapon
                && music == other.music
                && uiFace_ == other.uiFace_ && rideID_ == other.rideID_
                && TXScale_ == other.TXScale_ && ver_ == other.ver_
                && scale == other.scale 
                && standardMoveSpeed_ == other.standardMoveSpeed_
                && playBackSpeed_ == other.playBackSpeed_
                && standAniFadeinProb == other.standAniFadeinProb
                && standAniFadeinAction == other.standAniFadeinAction
                && colliderBoxSize == other.colliderBoxSize
                && colliderOffset == other.colliderOffset
                && colliderRotation == other.colliderRotation
                && roleHeight == other.roleHeight && roleTitleHeight == other.roleTitleHeight
                && roleRadius == other.roleRadius
                && standType == other.standType
                && string.Compare(name_,other.name,true) == 0
                && string.Compare(roleBone_,other.roleBone_,true) == 0
                && baseLook_.Same(other.baseLook)
                && baseAni_.Same(other.baseAni) && EffectHitPoint == other.EffectHitPoint && normalAttack == other.normalAttack && instantSkill == other.instantSkill && instantBuffSkill == other.instantBuffSkill && castingAttackSkill == other.castingAttackSkill && castingBuffSkill == other.castingBuffSkill && specialSkill == other.specialSkill );
        }

        /// <summary>
        /// Returns null for a null source; otherwise returns a new default instance filled by
        /// CopyTo.
        /// </summary>
        public static RoleConfig Clone(RoleConfig source)
        {
            if (source == null)
            {
                return null;
            }

            RoleConfig destRoleConfig = new RoleConfig();

            source.CopyTo(destRoleConfig);

            return destRoleConfig;
        }

        /// <summary>
        /// Overwrites dest's fields with this instance's. Vectors, the quaternion and the numbers
        /// copy by value, and strings share immutable references. A null dest is ignored.
        /// </summary>
        public void CopyTo(RoleConfig dest)
        {
            if (dest == null)
            {
                return;
            }
            // dest's list is cleared and refilled with clones, so the two configs never share
            // AppendRole objects.
            dest.Role_list_.Clear();
            for (int index = 0; index < Role_list_.Count; ++ index)
            {
                if (Role_list_[index] == null)
                {
                    Role_list_.RemoveAt(index);
                    
                    continue;
                }
                dest.Role_list_.Add(AppendRole.Clone(Role_list_[index]));
            }

            dest.tstr_ = tstr_;
            dest.leftWeaponBone_ = leftWeaponBone_;
            dest.neckBone_ = neckBone_;
            dest.forwardStepFx_ = forwardStepFx_;
            dest.backwardStepFx_ = backwardStepFx_;
            dest.rideBone_ = rideBone_;
            dest.rightWeaponBone_ = rightWeaponBone_;
            dest.rootBone_ = rootBone_;
            dest.waistBone_ = waistBone_;
            // name_ and roleBone_ are assigned directly, bypassing the lowercasing setters. The
            // values copied were set through those setters and are already lowercase.
            dest.apprid_ = apprid;
            dest.DeadAction = DeadAction_;
            dest.isglow_ = isglow;
            dest.isHideleftWeapon = isHideleftWeapon;
            dest.isHiderightWeapon = isHiderightWeapon;
            dest.music = music;
            dest.uiFace_ = uiFace_;
            dest.rideID_ = rideID_;
            dest.TXScale_ = TXScale_;
            dest.ver_ = ver_;
            dest.name_ = name;
            dest.scale = scale;
            dest.standardMoveSpeed_ = standardMoveSpeed_;
            dest.playBackSpeed_ = playBackSpeed_;
            dest.standAniFadeinProb = standAniFadeinProb;
            dest.standAniFadeinAction = standAniFadeinAction;
            dest.roleBone_ = roleBone;
            dest.colliderBoxSize = colliderBoxSize;
            dest.colliderOffset = colliderOffset;
            dest.colliderRotation = colliderRotation;
            dest.roleHeight = roleHeight;
            dest.roleTitleHeight = roleTitleHeight;
            dest.roleRadius = roleRadius;
            dest.standType = standType;
            // Copied into dest's existing readonly instances rather than by replacing them.
            baseLook_.CopyTo(dest.baseLook);
            baseAni_.CopyTo(dest.baseAni);
            dest.EffectHitPoint = EffectHitPoint;
            dest.normalAttack = normalAttack;
            dest.instantSkill = instantSkill;
            dest.instantBuffSkill = instantBuffSkill;
            dest.castingAttackSkill = castingAttackSkill;
            dest.castingBuffSkill = castingBuffSkill;
            dest.specialSkill = specialSkill;
        }

        /// <summary>
        /// Mirror of CopyTo with the roles reversed: the fields of sour overwrite this instance,
        /// and a null sour changes nothing.
        /// </summary>
        public void CopyFrom(RoleConfig sour)
        {
            if(sour == null)
            {
                return;
            }
            sour.CopyTo(this);
        }

    }

}
