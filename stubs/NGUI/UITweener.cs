// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the tweens: while enabled, each Update moves the factor by Time.deltaTime / duration (after 'delay'),
/// forwards or backwards, and samples it. A Once tween that reaches its end disables itself, then runs
/// onFinished (with current set) and sends callWhenFinished (with itself as argument) to eventReceiver.
/// A newly added tween plays forwards at once, as in NGUI.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public int tweenGroup = 0;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    /// <summary>Not filled in on placeholders (null is its usual value).</summary>
    [System.NonSerialized] public GameObject eventReceiver;
    public string callWhenFinished;

    private bool mStarted;
    private float mDelayLeft;
    private float mDuration;
    private float mAmountPerDelta = 1000f;
    private float mFactor;
    private List<EventDelegate> mRunning;

    /// <summary>Factor change per second; its sign is the direction.</summary>
    public float amountPerDelta
    {
        get
        {
            if (mDuration != duration)
            {
                mDuration = duration;
                float a = duration > 0f ? 1f / duration : 1000f;
                mAmountPerDelta = mAmountPerDelta < 0f ? -a : a;
            }
            return mAmountPerDelta;
        }
    }

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    protected virtual void Update()
    {
        float delta = Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
            {
                return;
            }
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }
        float step = amountPerDelta;
        mFactor += step * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f)
            {
                mFactor -= NGUIMath.Floor(mFactor);
            }
            else if (mFactor < 0f)
            {
                mFactor -= NGUIMath.Floor(mFactor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - NGUIMath.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= NGUIMath.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }
        if (style == Style.Once && (duration <= 0f || (step > 0f && mFactor >= 1f) || (step < 0f && mFactor <= 0f)))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finish();
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    private void Finish()
    {
        if (current != null)
        {
            return;
        }
        current = this;
        try
        {
            // Handlers run from a copy: what they add goes to onFinished, what they remove leaves both.
            mRunning = onFinished;
            onFinished = new List<EventDelegate>();
            try
            {
                EventDelegate.Execute(mRunning);
            }
            finally
            {
                foreach (EventDelegate del in mRunning)
                {
                    if (del != null && !del.oneShot)
                    {
                        EventDelegate.Add(onFinished, del);
                    }
                }
                mRunning = null;
            }
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
        }
        finally
        {
            current = null;
        }
    }

    private void OnDisable()
    {
        mStarted = false;
    }

    /// <summary>Shows the tween at that factor (0..1) through its easing method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        const float pi2 = Mathf.PI * 2f;
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - NGUIMath.Sin(0.5f * Mathf.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = NGUIMath.Sin(0.5f * Mathf.PI * val);
                break;
            case Method.EaseInOut:
                val = val - NGUIMath.Sin(val * pi2) / pi2;
                break;
            case Method.BounceIn:
                val = 1f - Bounce(1f - val);
                break;
            case Method.BounceOut:
                val = Bounce(val);
                break;
        }
        OnUpdate(val, isFinished);
    }

    private static float Bounce(float val)
    {
        if (val < 0.363636f)
        {
            return 7.5685f * val * val;
        }
        if (val < 0.727272f)
        {
            val -= 0.545454f;
            return 7.5625f * val * val + 0.75f;
        }
        if (val < 0.909090f)
        {
            val -= 0.818181f;
            return 7.5625f * val * val + 0.9375f;
        }
        val -= 0.9545454f;
        return 7.5625f * val * val + 0.984375f;
    }

    /// <summary>Plays forwards (true) or backwards (false) from where the tween is.</summary>
    public void Play(bool forward)
    {
        float a = Mathf.Abs(amountPerDelta);
        mAmountPerDelta = forward ? a : -a;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void Toggle()
    {
        Play(mAmountPerDelta < 0f);
    }

    /// <summary>Back to the start of the current direction (factor 0 forwards, 1 backwards); delay counts again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void SetOnFinished(EventDelegate del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void AddOnFinished(EventDelegate del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void RemoveOnFinished(EventDelegate del)
    {
        EventDelegate.Remove(onFinished, del);
        EventDelegate.Remove(mRunning, del);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>The tween T on go (added if missing), set to play forwards once over duration from factor 0.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUITools.FindOn<T>(go);
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        UITweener tw = comp;
        tw.mStarted = false;
        tw.duration = duration;
        tw.mFactor = 0f;
        tw.mAmountPerDelta = Mathf.Abs(tw.amountPerDelta);
        tw.style = Style.Once;
        tw.eventReceiver = null;
        tw.callWhenFinished = null;
        tw.enabled = true;
        return comp;
    }
}
