// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs EventDelegate lists on the UI messages its object receives; current is the trigger running them.</summary>
public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onHoverOver = new List<EventDelegate>();
    public List<EventDelegate> onHoverOut = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    public List<EventDelegate> onDeselect = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDoubleClick = new List<EventDelegate>();
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();
    public List<EventDelegate> onDragOver = new List<EventDelegate>();
    public List<EventDelegate> onDragOut = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();

    private void Run(List<EventDelegate> list)
    {
        if (current != null || !enabled)
        {
            return;
        }
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = null;
        }
    }

    private void OnHover(bool isOver) => Run(isOver ? onHoverOver : onHoverOut);
    private void OnPress(bool pressed) => Run(pressed ? onPress : onRelease);
    private void OnSelect(bool selected) => Run(selected ? onSelect : onDeselect);
    private void OnClick() => Run(onClick);
    private void OnDoubleClick() => Run(onDoubleClick);
    private void OnDragStart() => Run(onDragStart);
    private void OnDragEnd() => Run(onDragEnd);
    private void OnDragOver(GameObject go) => Run(onDragOver);
    private void OnDragOut(GameObject go) => Run(onDragOut);
    private void OnDrag(Vector2 delta) => Run(onDrag);
}
