// Stands in for UGUIMessageBox, a modal message box with one button. Not rebuilt: Show logs the title and text and
// puts a root object "UGUIMessageBox" on screen whose child, named by the button text, takes the click
// (UGUIMessageBox/<button>); the click closes the box and calls back.
using System;
using UnityEngine;

public class UGUIMessageBox : MonoBehaviour
{
    private GameObject Root_;
    private Action OnClick_;

    public static void Show(string title, string text, string button, Action onClick)
    {
        Debug.Log("UGUIMessageBox " + title + ": " + text + " [" + button + "]");
        GameObject root = new GameObject("UGUIMessageBox");
        GameObject buttonGo = new GameObject(button);
        buttonGo.transform.parent = root.transform;
        UGUIMessageBox box = buttonGo.AddComponent<UGUIMessageBox>();
        box.Root_ = root;
        box.OnClick_ = onClick;
    }

    private void OnClick()
    {
        Destroy(Root_);
        if (OnClick_ != null)
        {
            OnClick_();
        }
    }
}
