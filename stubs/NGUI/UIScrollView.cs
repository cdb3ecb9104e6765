// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using UnityEngine;

/// <summary>
/// Scrolls its content by moving itself while its panel's clip offset moves the other way (so the clip
/// region stays put on screen). Drags sent to this object (UICamera.Drag) scroll it; ResetPosition()
/// goes back to where the scroll view started.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public Movement movement = Movement.Vertical;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

    private bool mStartKept;
    private Vector3 mStartPosition;
    private Vector2 mStartClipOffset;
    private bool mDragging;

    public bool isDragging { get { return mDragging; } }

    public UIPanel panel { get { return NGUITools.FindOn<UIPanel>(gameObject); } }

    protected virtual void Awake()
    {
        KeepStart();
    }

    private void KeepStart()
    {
        if (mStartKept)
        {
            return;
        }
        mStartKept = true;
        mStartPosition = transform.localPosition;
        UIPanel p = panel;
        mStartClipOffset = p != null ? p.clipOffset : Vector2.zero;
    }

    /// <summary>Moves the content by delta (limited to the movement axis).</summary>
    public void MoveRelative(Vector3 delta)
    {
        KeepStart();
        if (movement == Movement.Horizontal)
        {
            delta.y = 0f;
        }
        else if (movement == Movement.Vertical)
        {
            delta.x = 0f;
        }
        delta.z = 0f;
        transform.localPosition += delta;
        UIPanel p = panel;
        if (p != null)
        {
            p.clipOffset -= new Vector2(delta.x, delta.y);
        }
    }

    /// <summary>Back to the first scroll position.</summary>
    public void ResetPosition()
    {
        KeepStart();
        transform.localPosition = mStartPosition;
        UIPanel p = panel;
        if (p != null)
        {
            p.clipOffset = mStartClipOffset;
        }
    }

    private void OnDragStart()
    {
        if (enabled)
        {
            mDragging = true;
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (enabled)
        {
            MoveRelative(new Vector3(delta.x, delta.y, 0f));
        }
    }

    private void OnDragEnd()
    {
        mDragging = false;
    }
}
