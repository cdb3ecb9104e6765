// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using UnityEngine;

/// <summary>Anything with an alpha that multiplies down the hierarchy (widgets and panels).</summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    public GameObject cachedGameObject { get { return gameObject; } }

    public Transform cachedTransform { get { return transform; } }

    /// <summary>The nearest UIRect above this object, or null.</summary>
    public UIRect parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect r = NGUITools.FindOn<UIRect>(t.gameObject);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }
    }

    /// <summary>Alpha as drawn: this alpha times every UIRect's alpha above it.</summary>
    public float finalAlpha
    {
        get
        {
            UIRect p = parent;
            return p != null ? alpha * p.finalAlpha : alpha;
        }
    }
}

/// <summary>A drawn rectangle: colour, pivot, depth and size in pixels.</summary>
public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    /// <summary>Setting the pivot keeps the rectangle where it is on screen (the transform moves).</summary>
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value)
            {
                return;
            }
            Vector2 before = NGUIMath.GetPivotOffset(mPivot);
            Vector2 after = NGUIMath.GetPivotOffset(value);
            mPivot = value;
            Transform t = transform;
            Vector3 s = t.localScale;
            Vector3 pos = t.localPosition;
            pos.x += (after.x - before.x) * mWidth * s.x;
            pos.y += (after.y - before.y) * mHeight * s.y;
            t.localPosition = pos;
        }
    }

    public Pivot rawPivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public virtual int width
    {
        get { return mWidth; }
        set { mWidth = value < 2 ? 2 : value; }
    }

    public virtual int height
    {
        get { return mHeight; }
        set { mHeight = value < 2 ? 2 : value; }
    }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    public virtual Texture mainTexture
    {
        get { return null; }
        set { }
    }

    /// <summary>Rounds the position to whole pixels; sprites and textures also take their art's size.</summary>
    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        pos.x = NGUIMath.Round(pos.x);
        pos.y = NGUIMath.Round(pos.y);
        t.localPosition = pos;
    }
}

/// <summary>A clipping region with its own alpha and draw depth.</summary>
public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;

    public int depth;
    public Vector2 clipOffset;
    public Vector4 baseClipRegion;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
