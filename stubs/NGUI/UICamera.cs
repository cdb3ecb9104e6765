// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delivers a person's touches to the UI as NGUI does: by SendMessage of OnPress(bool), OnSelect(bool), OnClick,
/// OnDragStart, OnDrag(Vector2), OnDragOver(GameObject), OnDragEnd and OnDrop(GameObject) to the touched object.
/// There is no screen to hit-test here: the host names the object. Entry points for hosts and tests:
///   UICamera.Click(go)               press, release and click on go (go null: fallThrough); false if go can't be touched
///   UICamera.Press(go, pressed)      press or release only
///   UICamera.Drag(go, delta, onto)   drag go by delta and drop it onto 'onto' (may be null)
///   UICamera.Type(go, text)          select go's UIInput and set its value (onChange runs)
///   UICamera.Submit(go)              the Enter key in go's UIInput (onSubmit runs)
/// An object can't be touched when it is inactive in the hierarchy or all its colliders are disabled.
/// </summary>
public class UICamera : MonoBehaviour
{
    /// <summary>What NGUI tracks per finger or mouse button.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public float clickTime;
        public bool dragStarted;
    }

    public static List<UICamera> list = new List<UICamera>();

    /// <summary>The UI camera handling the event being sent (null when the scene has none).</summary>
    public static UICamera current;

    /// <summary>The touch being processed, during an event; null otherwise.</summary>
    public static MouseOrTouch currentTouch;

    public static int currentTouchID = -1;

    /// <summary>The object under the pointer (the last touched one).</summary>
    public static GameObject hoveredObject;

    /// <summary>Gets the events whose target is missing (a click on nothing).</summary>
    public static GameObject fallThrough;

    public static bool isDragging;

    private static GameObject mSelected;
    private static readonly MouseOrTouch mTouch = new MouseOrTouch();

    /// <summary>The selected object (an input field being typed in); changing it sends OnSelect(false) / OnSelect(true).</summary>
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value)
            {
                return;
            }
            GameObject before = mSelected;
            mSelected = value;
            Notify(before, "OnSelect", false);
            Notify(value, "OnSelect", true);
        }
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    /// <summary>Sends the message to go if it is active; nobody needs to receive it.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (NGUITools.GetActive(go))
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Whether a touch can land on go: active, and not only disabled colliders.</summary>
    public static bool IsTouchable(GameObject go)
    {
        if (!NGUITools.GetActive(go))
        {
            return false;
        }
        Collider[] colliders = go.GetComponents<Collider>();
        if (colliders.Length == 0)
        {
            return true;
        }
        foreach (Collider c in colliders)
        {
            if (c.enabled)
            {
                return true;
            }
        }
        return false;
    }

    private static void Begin(GameObject go)
    {
        current = list.Count > 0 ? list[0] : null;
        currentTouchID = -1;
        currentTouch = mTouch;
        mTouch.last = mTouch.current;
        mTouch.current = go;
        mTouch.delta = Vector2.zero;
        hoveredObject = go;
    }

    private static void End()
    {
        currentTouch = null;
        current = null;
    }

    /// <summary>A press (true) or a release (false) on go, as a finger down or up.</summary>
    public static bool Press(GameObject go, bool pressed)
    {
        if (pressed && !IsTouchable(go))
        {
            return false;
        }
        Begin(go);
        try
        {
            if (pressed)
            {
                mTouch.pressed = go;
                mTouch.totalDelta = Vector2.zero;
                mTouch.dragStarted = false;
                Notify(go, "OnPress", true);
                selectedObject = go;
            }
            else
            {
                GameObject was = mTouch.pressed != null ? mTouch.pressed : go;
                mTouch.pressed = null;
                Notify(was, "OnPress", false);
            }
        }
        finally
        {
            End();
        }
        return true;
    }

    /// <summary>A person's click on go: press, release, then OnClick. go null clicks fallThrough.</summary>
    public static bool Click(GameObject go)
    {
        if (go == null)
        {
            go = fallThrough;
        }
        if (!IsTouchable(go))
        {
            return false;
        }
        Press(go, true);
        Press(go, false);
        Begin(go);
        try
        {
            mTouch.clickTime = Time.time;
            Notify(go, "OnClick", null);
        }
        finally
        {
            End();
        }
        return true;
    }

    /// <summary>Drags go by delta and lets it go over 'onto' (null: over nothing).</summary>
    public static bool Drag(GameObject go, Vector2 delta, GameObject onto)
    {
        if (!Press(go, true))
        {
            return false;
        }
        GameObject dragged = go;
        Begin(go);
        try
        {
            isDragging = true;
            mTouch.dragged = go;
            mTouch.dragStarted = true;
            Notify(go, "OnDragStart", null);
            // What is dragged from here on: go, or the copy a UIDragDropItem with cloneOnDrag made.
            dragged = mTouch.dragged != null ? mTouch.dragged : go;
            mTouch.delta = delta;
            mTouch.totalDelta += delta;
            mTouch.pos += delta;
            Notify(dragged, "OnDrag", delta);
            hoveredObject = onto;
            mTouch.current = onto;
            if (onto != null)
            {
                Notify(onto, "OnDragOver", dragged);
            }
            Notify(dragged, "OnDragEnd", null);
        }
        finally
        {
            isDragging = false;
            End();
        }
        Press(go, false);
        if (onto != null)
        {
            Begin(onto);
            try
            {
                Notify(onto, "OnDrop", dragged);
            }
            finally
            {
                End();
            }
        }
        mTouch.dragged = null;
        return true;
    }

    /// <summary>Selects the UIInput on go and sets its text. False when go has no UIInput or can't be touched.</summary>
    public static bool Type(GameObject go, string text)
    {
        UIInput input = NGUITools.FindOn<UIInput>(go);
        if (input == null || !IsTouchable(go))
        {
            return false;
        }
        selectedObject = go;
        input.value = text;
        return true;
    }

    /// <summary>Submits the UIInput on go, as the Enter key does.</summary>
    public static bool Submit(GameObject go)
    {
        UIInput input = NGUITools.FindOn<UIInput>(go);
        if (input == null || !NGUITools.GetActive(go))
        {
            return false;
        }
        input.Submit();
        Notify(go, "OnSubmit", null);
        return true;
    }
}
