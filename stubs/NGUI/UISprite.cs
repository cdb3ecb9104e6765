// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One picture inside an atlas.</summary>
public class UISpriteData
{
    public string name = "Sprite";
    public int x;
    public int y;
    public int width;
    public int height;
}

/// <summary>A sheet of named sprites.</summary>
public class UIAtlas : MonoBehaviour
{
    /// <summary>Size given to the sprites of a placeholder atlas.</summary>
    public const int PlaceholderSpriteSize = 64;

    public List<UISpriteData> spriteList = new List<UISpriteData>();

    /// <summary>
    /// The sprite of that name, or null. An atlas whose sprite list is empty is a placeholder for art that
    /// is not here: it holds every name, as a blank sprite of PlaceholderSpriteSize pixels.
    /// </summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        for (int i = 0; i < spriteList.Count; ++i)
        {
            if (spriteList[i] != null && spriteList[i].name == name)
            {
                return spriteList[i];
            }
        }
        if (spriteList.Count == 0)
        {
            UISpriteData blank = new UISpriteData();
            blank.name = name;
            blank.width = PlaceholderSpriteSize;
            blank.height = PlaceholderSpriteSize;
            return blank;
        }
        return null;
    }
}

/// <summary>A widget that draws one sprite of an atlas, by name.</summary>
public class UISprite : UIWidget
{
    [SerializeField] private string mSpriteName = "";
    [SerializeField] private float mFillAmount = 1f;

    /// <summary>Not filled in on placeholders nor copied by Instantiate: atlases are assets, not children.</summary>
    [System.NonSerialized] public UIAtlas atlas;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public UISpriteData GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(mSpriteName) : null;
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sp = GetAtlasSprite();
        if (sp != null)
        {
            width = sp.width;
            height = sp.height;
        }
    }
}

/// <summary>A widget that draws a whole texture.</summary>
public class UITexture : UIWidget
{
    [SerializeField] private Texture mTexture;

    public override Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mTexture != null)
        {
            width = mTexture.width;
            height = mTexture.height;
        }
    }
}
