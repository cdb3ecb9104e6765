/*
 * Drag-and-drop item that runs configurable delegate lists when a drag starts and when it is
 * released. Because those delegates take no arguments, it first saves the dragged item in Current
 * and the drop surface in CurrentSurface for them to read.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragDropEventTrigger : UIDragDropItem
{
    /// <summary>
    /// Static, so it holds the most recent drag across all instances until another drag replaces
    /// it.
    /// </summary>
    public static DragDropEventTrigger Current { get; private set; }
    public static GameObject CurrentSurface { get; private set; }

    public List<EventDelegate> OnDragStart = new List<EventDelegate>();
    public List<EventDelegate> OnDropRelease = new List<EventDelegate>();

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();

        Current = this;

        if (EventDelegate.IsValid(OnDragStart))
        {
            EventDelegate.Execute(OnDragStart);
        }
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);

        CurrentSurface = surface;

        if (EventDelegate.IsValid(OnDropRelease))
        {
            EventDelegate.Execute(OnDropRelease);
        }
    }
}
