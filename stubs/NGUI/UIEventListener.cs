// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using UnityEngine;

/// <summary>Turns the UI messages an object receives into C# events: UIEventListener.Get(go).onClick += ...</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);

    public object parameter;

    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public FloatDelegate onScroll;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragOver;
    public VoidDelegate onDragOut;
    public VoidDelegate onDragEnd;
    public ObjectDelegate onDrop;

    private void OnSubmit() => onSubmit?.Invoke(gameObject);
    private void OnClick() => onClick?.Invoke(gameObject);
    private void OnDoubleClick() => onDoubleClick?.Invoke(gameObject);
    private void OnHover(bool isOver) => onHover?.Invoke(gameObject, isOver);
    private void OnPress(bool isPressed) => onPress?.Invoke(gameObject, isPressed);
    private void OnSelect(bool selected) => onSelect?.Invoke(gameObject, selected);
    private void OnScroll(float delta) => onScroll?.Invoke(gameObject, delta);
    private void OnDragStart() => onDragStart?.Invoke(gameObject);
    private void OnDrag(Vector2 delta) => onDrag?.Invoke(gameObject, delta);
    private void OnDragOver() => onDragOver?.Invoke(gameObject);
    private void OnDragOut() => onDragOut?.Invoke(gameObject);
    private void OnDragEnd() => onDragEnd?.Invoke(gameObject);
    private void OnDrop(GameObject go) => onDrop?.Invoke(gameObject, go);

    /// <summary>The listener on go, added if there is none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = NGUITools.FindOn<UIEventListener>(go);
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
