// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A button: on click, while enabled, runs onClick with current set. A disabled one takes no clicks.</summary>
public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private bool mEnabled = true;

    public bool isEnabled
    {
        get { return enabled && mEnabled; }
        set
        {
            mEnabled = value;
            NGUITools.SetColliders(gameObject, value);
        }
    }

    private void OnClick()
    {
        if (current != null || !isEnabled)
        {
            return;
        }
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}

/// <summary>The older image button: swaps its target sprite for hover/press/disabled; a disabled one takes no clicks.</summary>
public class UIImageButton : MonoBehaviour
{
    /// <summary>The sprite to swap, if code sets one (not filled in on placeholders).</summary>
    [System.NonSerialized] public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    [SerializeField] private bool mEnabled = true;

    public bool isEnabled
    {
        get { return enabled && mEnabled; }
        set
        {
            mEnabled = value;
            NGUITools.SetColliders(gameObject, value);
            UpdateImage(false);
        }
    }

    private void UpdateImage(bool pressed)
    {
        if (target == null)
        {
            return;
        }
        string name = !isEnabled ? disabledSprite : pressed ? pressedSprite : normalSprite;
        if (!string.IsNullOrEmpty(name))
        {
            target.spriteName = name;
        }
    }

    private void OnPress(bool pressed)
    {
        if (isEnabled)
        {
            UpdateImage(pressed);
        }
    }
}

/// <summary>Sends functionName (with this object as argument) to target, or to this object, on the chosen event.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    /// <summary>Null: this object. Not filled in on placeholders (null is its usual value).</summary>
    [System.NonSerialized] public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    private void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    private void OnDoubleClick()
    {
        if (enabled && trigger == Trigger.OnDoubleClick)
        {
            Send();
        }
    }

    private void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
        {
            Send();
        }
    }

    private void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
        {
            Send();
        }
    }

    private void Send()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject to = target != null ? target : gameObject;
        if (includeChildren)
        {
            foreach (Transform t in to.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
