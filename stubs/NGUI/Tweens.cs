// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using UnityEngine;

/// <summary>Moves the object from 'from' to 'to' (local position, or world position with worldSpace).</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace = false;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set
        {
            if (worldSpace)
            {
                transform.position = value;
            }
            else
            {
                transform.localPosition = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

/// <summary>Scales the object from 'from' to 'to' (local scale).</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    /// <summary>Scales go from its scale now to 'scale' over duration (at once when duration is 0).</summary>
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Turns the object from Euler angles 'from' to 'to' (local rotation).</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(new Vector3(
            NGUIMath.Lerp(from.x, to.x, factor),
            NGUIMath.Lerp(from.y, to.y, factor),
            NGUIMath.Lerp(from.z, to.z, factor)));
    }
}

/// <summary>Fades the widget or panel on the object (or the first below it) from 'from' to 'to'; with none, the alpha is kept here.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private float mAlpha = 1f;

    /// <summary>The UIRect on the object, else the first one below it.</summary>
    private UIRect Rect
    {
        get
        {
            UIRect r = NGUITools.FindOn<UIRect>(gameObject);
            if (r == null)
            {
                UIRect[] below = GetComponentsInChildren<UIRect>();
                r = below.Length > 0 ? below[0] : null;
            }
            return r;
        }
    }

    public float value
    {
        get
        {
            UIRect r = Rect;
            return r != null ? r.alpha : mAlpha;
        }
        set
        {
            mAlpha = value;
            UIRect r = Rect;
            if (r != null)
            {
                r.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = NGUIMath.Lerp(from, to, factor);
    }

    /// <summary>Fades go from its alpha now to 'alpha' over duration (at once when duration is 0).</summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
