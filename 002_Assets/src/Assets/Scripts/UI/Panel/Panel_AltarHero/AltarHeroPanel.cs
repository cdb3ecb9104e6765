/*
 * Hero detail panel, opened with a role reference id and an optional map type. OnAwake caches the
 * header widgets, wires the close button, the three tab buttons and the model click, and builds
 * the three sub-panels once. OnShow fills the header, starts the model display and opens the skill
 * tab. Each tab handler highlights its own tab sprite, hides the other two sub-panels and passes
 * the stored RoleReference_ and MapType_ to its own, so sub-panels always see the values from the
 * latest OnShow. For the Colosseum map type the name suffix, title background, frame and stars
 * come from the current Colosseum rank.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalbeVik.Moblie;
using System;
using proto;


public class AltarHeroPanel : UIPanelBehaviour
{
    /// <summary>
    /// Keys for ChoiceList_, one per tab.
    /// </summary>
    enum Type
    {
        SkillLevelUpPanel = 1,      // 技能升级
        StarUpPanel = 2,            // 英雄升星
        DetailProperty = 3,         // 详细属性
    };

    // 打开方式（OnShow 的第二个参数：地图类型）
    public enum OpenType
    {
        /// <summary>
        /// Equals the map type that OnShow and the sub-panels compare against.
        /// </summary>
        Colosseum = (int)Colosseum_CONST.BATTLE_MAPTYPE,   // 从角斗场打开
    }

    // 底部基础信息
    UISprite ProfessionSprite_;   // 英雄职业
    UILabel NameLabel_;           // 英雄名字
    UISprite HeroNameBackground_; // 英雄名字背景
    UISprite Frame_;              // 英雄头像
    UIElements.UIStars HeroStars_;   // 英雄星级

    // 按钮
    UIElements.UIBase CloseButton_;                         // 关闭按钮
    UIElements.UIBase Button_;                              // 按钮
    /// <summary>
    /// Tab background sprites by tab. Each handler sets button_1_1 on its own entry and button_1_2
    /// on the other two.
    /// </summary>
    Dictionary<Type, UISprite> ChoiceList_ = new Dictionary<Type, UISprite>();  // 菜单选择Sprite表


    /// <summary>
    /// Set to -1 when OnShow receives no second argument.
    /// </summary>
    int MapType_;                                                       // 地图类型
    RoleReference RoleReference_;                                       // 英雄引用

    // 子面板
    AltarHeroSkillLevelUp SkillLevelUpPanel_;                           //技能等级
    AltarHeroStarUp StarUpPanel_;                                       //英雄星级、进阶
    AltarHeroDetailProperty DetailProperty_;                            //英雄详细属性


    protected override void OnAwake()
    {
        // All child lookups start from EventReceiver_'s transform.
        var transform = EventReceiver_.transform;

        // 查找组件并赋值
        
        // 基础信息
        var baseInformation = transform.FindChild("Role");
        ProfessionSprite_ = baseInformation.FindChild("Name/FunctionSprite").GetComponent<UISprite>();
        NameLabel_ = baseInformation.FindChild("Name/NameLabel").GetComponent<UILabel>();
        HeroNameBackground_ = baseInformation.FindChild("Name/Background").GetComponent<UISprite>();
        Frame_ = baseInformation.FindChild("Frame").GetComponent<UISprite>();
        HeroStars_ = new UIElements.UIStars(baseInformation.FindChild("Stars"),5);
        var roleModelPosition = baseInformation.FindChild("RoleModelPosition").GetComponent<UITexture>();
        // Puts the texture from Global.Instance.GetUIRenderTargetTextexture into the model widget.
        roleModelPosition.mainTexture = Global.Instance.GetUIRenderTargetTextexture();
        
        // 主界面
        var mainProperty = transform.FindChild("MainProperty");

        // 按钮Transform
        CloseButton_ = new UIElements.UIBase(mainProperty.FindChild("CloseButton")); //关闭按钮
        CloseButton_.SetClickTrigger(OnCloseButtonClick);

        // Button_ is reassigned for each tab and then for the model, so after OnAwake the field
        // holds the model button.
        Button_ = new UIElements.UIBase(mainProperty.FindChild("PackageTable/0"));   //技能表
        Button_.SetClickTrigger(OnSkillTableClick);                                  
        ChoiceList_.Add(Type.SkillLevelUpPanel, Button_.RootTransform.FindChild("Background").GetComponent<UISprite>());

        Button_ = new UIElements.UIBase(mainProperty.FindChild("PackageTable/1"));   //升阶表
        Button_.SetClickTrigger(OnStarUpTableClick);
        ChoiceList_.Add(Type.StarUpPanel, Button_.RootTransform.FindChild("Background").GetComponent<UISprite>());

        Button_ = new UIElements.UIBase(mainProperty.FindChild("PackageTable/2"));      //详细属性表
        Button_.SetClickTrigger(OnDetailPropertyTableClick);
        ChoiceList_.Add(Type.DetailProperty, Button_.RootTransform.FindChild("Background").GetComponent<UISprite>());
		
        Button_ = new UIElements.UIBase(baseInformation.FindChild("RoleModelPosition")); 	//点击模型
        Button_.SetClickTrigger(OnModelClick);

		
        // The sub-panels are built once here and refilled by the tab handlers on each selection.
        SkillLevelUpPanel_ = new AltarHeroSkillLevelUp(mainProperty.FindChild("SkillLevelUp"));
        StarUpPanel_ = new AltarHeroStarUp(mainProperty.FindChild("HeroStarUp"));
        DetailProperty_ = new AltarHeroDetailProperty(mainProperty.FindChild("DetailProperty"));
	}

    protected override void OnShow(params object[] args)
    {
        // args[0] must be a boxed int. A boxed value of another type makes this unboxing cast
        // throw.
        var roleRefID = (int)args[0];

        MapType_ = (args.Length>1)? (int)args[1] : -1;

        RoleReference_ = GlobalConfig.GetRoleReference(roleRefID);

        Global.SetOccupation(ProfessionSprite_, RoleReference_.occupation);
        if (MapType_ == (int)Colosseum_CONST.BATTLE_MAPTYPE)
        {
            ColosseumRankReference colosseumRankReference = GlobalConfig.GetColosseumRankReference(ColosseumSys.ColosseumLevel);
            var grades = GlobalConfig.GetGradeReference(colosseumRankReference.grade);
            // A grade name may carry a '+' suffix, which is copied after the hero name. Example:
            // grade name "X+2" splits into "X" and "2", so the label becomes the hero name plus "
            // +2". A name without '+' adds nothing.
            var nameTemp = grades[0].name.Split('+');
            NameLabel_.text = RoleReference_.name + ((nameTemp.Length == 1) ? ( string.Empty) : (" +" + nameTemp[1]));
            Global.SetTitleBackground(HeroNameBackground_, colosseumRankReference.grade);
            Global.SetHeroFrame(Frame_, colosseumRankReference.grade);
            HeroStars_.SetStar(colosseumRankReference.star, "icon_x", "icon_x_2");
        }
        else
        {
            NameLabel_.text = RoleReference_.name;
            Global.SetTitleBackground(HeroNameBackground_, RoleReference_.quality);
            Global.SetHeroFrame(Frame_, RoleReference_.quality);
            HeroStars_.SetStar(RoleReference_.star_rank, "icon_x", "icon_x_2");
        }

		var character = AssetLoader.GetCharacterDefine(RoleReference_.res_id);

        // Starts the model display as a coroutine with a fixed position, unit scale and a
        // 180-degree turn around Y.
        StartCoroutine(ShowModel(character, new Vector3(0, -0.5F, 7.5F), Vector3.one, new Vector3(0, 180, 0)));

        // Every show opens on the skill tab, refreshed for the new hero.
        OnSkillTableClick();
    }

    private void OnCloseButtonClick()
    {
        UIManager.ClosePanel<AltarHeroPanel>(true);
    }

    private void OnSkillTableClick()
    {
        // 改变菜单选择状态
        foreach (var choice in ChoiceList_)
        {
            if (Type.SkillLevelUpPanel == choice.Key)
            {
                Global.SetSprite(choice.Value, "button_1_1");
            }
            else
            {
                Global.SetSprite(choice.Value, "button_1_2");
            }
        }

        // AltarHeroSkillLevelUp.SetInformation ends by showing itself, so no separate
        // SetActive(true) is needed here.
        SkillLevelUpPanel_.SetInformation(RoleReference_, MapType_);
        StarUpPanel_.SetActive(false);
        DetailProperty_.SetActive(false);
    }

    private void OnStarUpTableClick()
    {
        // 改变菜单选择状态
        foreach (var choice in ChoiceList_)
        {
            if (Type.StarUpPanel == choice.Key)
            {
                Global.SetSprite(choice.Value, "button_1_1");
            }
            else
            {
                Global.SetSprite(choice.Value, "button_1_2");
            }
        }

        SkillLevelUpPanel_.SetActive(false);
        StarUpPanel_.SetInformation(RoleReference_, MapType_);
        DetailProperty_.SetActive(false);
    }

    private void OnDetailPropertyTableClick()
    {
        // 改变菜单选择状态
        foreach (var choice in ChoiceList_)
        {
            if (Type.DetailProperty == choice.Key)
            {
                Global.SetSprite(choice.Value, "button_1_1");
            }
            else
            {
                Global.SetSprite(choice.Value, "button_1_2");
            }
        }

        SkillLevelUpPanel_.SetActive(false);
        StarUpPanel_.SetActive(false);
        // All stats are recomputed on every click of this tab. DetailProperty_.SetInformation ends
        // by showing itself.
        DetailProperty_.SetInformation(RoleReference_, MapType_);
    }

    private void OnModelClick()
    {
        // Looks the reference up again by id before playing a randomly chosen voice for it.
        RoleReference role = GlobalConfig.GetRoleReference(RoleReference_.id);
        Global.Instance.PlayRoleVoiceByRandomIndex(role);
    }
}
