// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text field. It keeps its value (cut to characterLimit), shows it on its label if one is set, runs onChange
/// when the value changes and onSubmit on Submit(). It is selected while it is UICamera.selectedObject.
/// The host types through UICamera.Type / UICamera.Submit.
/// </summary>
public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public static UIInput selection;

    /// <summary>Shows the value, if code sets one (not filled in on placeholders: the screen dump shows the value itself).</summary>
    [System.NonSerialized] public UILabel label;
    public int characterLimit = 0;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit)
            {
                v = v.Substring(0, characterLimit);
            }
            if (v == mValue)
            {
                return;
            }
            mValue = v;
            if (label != null)
            {
                label.text = v;
            }
            Run(onChange);
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                UICamera.selectedObject = gameObject;
            }
            else if (selection == this)
            {
                UICamera.selectedObject = null;
            }
        }
    }

    public void Submit()
    {
        Run(onSubmit);
    }

    private void Run(List<EventDelegate> list)
    {
        if (current != null)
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

    private void OnSelect(bool selected)
    {
        if (selected)
        {
            selection = this;
        }
        else if (selection == this)
        {
            selection = null;
        }
    }

    private void OnDisable()
    {
        if (selection == this)
        {
            selection = null;
        }
    }
}
