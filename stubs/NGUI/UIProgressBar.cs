// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A bar showing a value from 0 to 1; onChange runs (with current set) when the value changes.</summary>
public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int numberOfSteps = 0;

    /// <summary>The filled part, if code sets one: a sprite's fillAmount, else its width in proportion to the bar.</summary>
    [System.NonSerialized] public UIWidget foregroundWidget;

    [SerializeField] protected float mValue = 1f;
    private int mFullWidth = -1;

    public float value
    {
        get
        {
            if (numberOfSteps > 1)
            {
                return NGUIMath.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            float after = this.value;
            if (before == after)
            {
                return;
            }
            ForceUpdate();
            if (current == null)
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }

    public void ForceUpdate()
    {
        if (foregroundWidget == null)
        {
            return;
        }
        UISprite sprite = foregroundWidget as UISprite;
        if (sprite != null)
        {
            sprite.fillAmount = value;
            return;
        }
        if (mFullWidth < 0)
        {
            mFullWidth = foregroundWidget.width;
        }
        foregroundWidget.width = NGUIMath.RoundToInt(mFullWidth * value);
    }
}

/// <summary>A progress bar the player can drag.</summary>
public class UISlider : UIProgressBar
{
}
