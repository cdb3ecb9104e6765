/*
 * Drives the overlay shown when a hero is won: the title with name and profession, a five-star
 * rating, a "to soul" label, light and origin objects, and a texture showing the shared UI render
 * target. Awake finds these children and starts everything hidden. Callers then fill in the parts
 * and show them through SetActive. A click on the background or the Skip button forwards the skip
 * to an open DrawHeroNotice and, while the altar panel is open, closes the overlay and advances
 * the novice guide.
 */
using System;
using UnityEngine;

public class WinAHeroNotice : MonoBehaviour 
{
    public static WinAHeroNotice Instance { get; private set; }

    GameObject TitleCtrl_ = null;
    UILabel HeroName_ = null;
    GameObject EffectPos_ = null;
    UIElements.UIBase SkipBtn_;

    GameObject Stars_ = null;
    UIElements.UIStars HeroStars_ = null;
    UILabel HeroToSoul_ = null;
    GameObject HeroOrgin_ = null;
    GameObject HeroLight_ = null;
    UISprite HeroOccupation_ = null;


    private void Awake()
    {
        Instance = this;

        TitleCtrl_ = transform.FindChild("Title").gameObject;
        TitleCtrl_.SetActive(false);

        HeroName_ = transform.FindChild("Title/HeroName").GetComponent<UILabel>();
        HeroOccupation_ = transform.FindChild("Title/Profession").GetComponent<UISprite>();
        EffectPos_ = transform.FindChild("EffectPos").gameObject;

        HeroOrgin_ = transform.FindChild("HeroesOrigin").gameObject;

        // Shows the global UI render target, so the 3D model drawn into it appears inside this
        // overlay.
        UITexture UITexture_ = transform.FindChild("ModelTexture").GetComponent<UITexture>();
        UITexture_.mainTexture = Global.Instance.GetUIRenderTargetTextexture();

        // The background and the Skip button share one click handler, so a click anywhere skips.
        // The field keeps only the Skip wrapper.
        SkipBtn_ = new UIElements.UIBase(transform.FindChild("Background"));
        SkipBtn_.SetClickTrigger(OnSkipButtonClick);

        SkipBtn_ = new UIElements.UIBase(transform.FindChild("Skip"));
        SkipBtn_.SetClickTrigger(OnSkipButtonClick);

        HeroLight_ = transform.FindChild("Light").gameObject;
        HeroLight_.SetActive(false);

        Stars_ = transform.FindChild("Stars").gameObject;
        // The star widget is built for five stars under the "Stars" child.
        HeroStars_ = new UIElements.UIStars(transform.FindChild("Stars"), 5);
        HeroStars_.SetActive(false);

        HeroToSoul_ = transform.FindChild("HeroToSoul").GetComponent<UILabel>();
        HeroToSoul_.gameObject.SetActive(false);

        // The object hides itself on load, so showing it is up to the caller.
        this.gameObject.SetActive(false);

    }

    /// <summary>
    /// Toggles the title, stars, hero origin and light together. The "to soul" label and the effect
    /// position are left unchanged.
    /// </summary>
    public void SetActive(bool active)
    {
        TitleCtrl_.SetActive(active);
        HeroStars_.SetActive(active);
        HeroOrgin_.SetActive(active);
        HeroLight_.SetActive(active);
    }

    /// <summary>
    /// When the Altar guide type is active, a "Show Hero" guide step runs before the name and
    /// profession icon are set.
    /// </summary>
    public void SetHeroName(proto.RoleReference role)
    {
        if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.Altar))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Show", "Hero");
        }
        HeroName_.text = role.name;
        Global.SetOccupation(HeroOccupation_, role.occupation);
    }

    public void SetHeroStars(Int32 starRank)
    {
        HeroStars_.SetStar(starRank);
    }

    public void SetStarPosition(Int32 starRank, Int32 y, float distance)
    {
        Global.SetStarPosition(Stars_, starRank, y, distance);
    }

    public void SetHeroToSoulActive(bool active)
    {
        HeroToSoul_.gameObject.SetActive(active);
    }

    /// <summary>
    /// Shows the label before setting its text, so one call both shows and fills it.
    /// </summary>
    public void SetHeroToSoulText(string text)
    {
        SetHeroToSoulActive(true);
        HeroToSoul_.text = text;
    }

    public Vector3 EffectPos()
    {
        return EffectPos_.transform.position;
    }

    /// <summary>
    /// Any open DrawHeroNotice is told to skip first. The overlay hides itself only while
    /// AltarPanel is open; otherwise it stays visible.
    /// </summary>
    void OnSkipButtonClick()
    {
        if (DrawHeroNotice.Instance != null && DrawHeroNotice.Instance.gameObject.activeSelf)
        {
            DrawHeroNotice.Instance.SetSkip();
        }
        if(AltarPanel.Instance != null && AltarPanel.Instance.GetActiveSelf())
        {
            this.gameObject.SetActive(false);
            // Dungeon guides 4 and 10 are checked by guide type and guide 7 through IsGuide, and
            // each sends the same "Close WinAHeroNotice" step.
            if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.NormalDungeon4)
                || NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.NormalDungeon10))
            {
                NoviceGuide.Instance.CheckNoviceGuide("Close", "WinAHeroNotice");
            }
            else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7))
            {
                NoviceGuide.Instance.CheckNoviceGuide("Close", "WinAHeroNotice");
            }
        }
    }
}
