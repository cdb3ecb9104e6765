// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using UnityEngine;

/// <summary>
/// An item the player drags (UICamera.Drag): it follows the drag, and on release goes back under its parent,
/// whose UIGrid/UITable lays it out again. With cloneOnDrag a copy is dragged instead (it becomes
/// UICamera.currentTouch.dragged, gets the drag and release, and is destroyed on release); the original stays.
/// Subclasses hook OnDragDropStart / OnDragDropMove / OnDragDropRelease.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction
    {
        None,
        Horizontal,
        Vertical,
    }

    public Restriction restriction = Restriction.None;
    public bool interactable = true;
    public bool cloneOnDrag = false;

    protected Transform mTrans;
    protected Transform mParent;
    protected bool mDragging;

    private void OnDragStart()
    {
        if (!enabled || !interactable || mDragging)
        {
            return;
        }
        Vector2 delta = UICamera.currentTouch != null ? UICamera.currentTouch.totalDelta : Vector2.zero;
        if (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
        {
            return;
        }
        if (restriction == Restriction.Vertical && Mathf.Abs(delta.y) < Mathf.Abs(delta.x))
        {
            return;
        }
        if (cloneOnDrag && transform.parent != null)
        {
            GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            UIDragDropItem item = (UIDragDropItem)clone.GetComponent(GetType());
            if (UICamera.currentTouch != null)
            {
                UICamera.currentTouch.dragged = clone;
            }
            item.mDragging = true;
            item.OnDragDropStart();
            return;
        }
        mDragging = true;
        OnDragDropStart();
    }

    private void OnDrag(Vector2 delta)
    {
        if (mDragging && enabled)
        {
            OnDragDropMove(new Vector3(delta.x, delta.y, 0f));
        }
    }

    private void OnDragEnd()
    {
        if (!mDragging)
        {
            return;
        }
        mDragging = false;
        OnDragDropRelease(UICamera.hoveredObject);
    }

    protected virtual void OnDragDropStart()
    {
        mTrans = transform;
        mParent = mTrans.parent;
    }

    protected virtual void OnDragDropMove(Vector3 delta)
    {
        mTrans.localPosition += delta;
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag)
        {
            NGUITools.Destroy(gameObject);
            return;
        }
        if (mParent != null && mTrans.parent != mParent)
        {
            mTrans.parent = mParent;
        }
        Transform p = mTrans.parent;
        if (p == null)
        {
            return;
        }
        UIGrid grid = NGUITools.FindOn<UIGrid>(p.gameObject);
        if (grid != null)
        {
            grid.Reposition();
        }
        UITable table = NGUITools.FindOn<UITable>(p.gameObject);
        if (table != null)
        {
            table.Reposition();
        }
    }
}
