// Part of the replacement of the NGUI toolkit (outside code): the renderer stand-in's text screen, from the game's UI.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The renderer stand-in's text screen (not part of NGUI). Dump() gives one line per visible UI object under
/// the active roots (UnityEngine.PlayerLoop.Roots), by full transform path, with what is drawn or can be touched:
///   Global/UI Root/LoginPanel/Title  label "Welcome"
///   Global/UI Root/LoginPanel/Ok  sprite "btn_ok"  [click]
/// Shown: label "text" (encoding symbols stripped, line breaks as \n), sprite "name", texture "name",
/// input "value", slider 0.50, toggle on|off, [click] (an object that takes clicks); a bare UIWidget draws nothing.
/// Disabled widgets and widgets whose alpha (times their parents') is 0 are not drawn. Find(path) resolves a
/// path of the dump back to its object (the first active one of that path).
/// </summary>
public static class NGUIScreen
{
    public static string Dump()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in PlayerLoop.Roots)
        {
            if (root != null && root.activeSelf)
            {
                Walk(root.transform, root.name, sb);
            }
        }
        return sb.ToString();
    }

    public static GameObject Find(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        string[] names = path.Trim('/').Split('/');
        foreach (GameObject root in PlayerLoop.Roots)
        {
            if (root != null && root.activeSelf && root.name == names[0])
            {
                Transform t = Descend(root.transform, names, 1);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
        }
        return null;
    }

    private static Transform Descend(Transform t, string[] names, int index)
    {
        if (index == names.Length)
        {
            return t;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform c = t.GetChild(i);
            if (c.gameObject.activeSelf && c.name == names[index])
            {
                Transform found = Descend(c, names, index + 1);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    private static void Walk(Transform t, string path, StringBuilder sb)
    {
        string line = Describe(t.gameObject);
        if (line.Length > 0)
        {
            sb.Append(path).Append(line).Append('\n');
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform c = t.GetChild(i);
            if (c.gameObject.activeSelf)
            {
                Walk(c, path + "/" + c.name, sb);
            }
        }
    }

    private static string Describe(GameObject go)
    {
        StringBuilder sb = new StringBuilder();
        foreach (UIWidget w in go.GetComponents<UIWidget>())
        {
            if (!w.enabled || w.finalAlpha <= 0.001f)
            {
                continue;
            }
            UILabel label = w as UILabel;
            UISprite sprite = w as UISprite;
            UITexture texture = w as UITexture;
            if (label != null)
            {
                sb.Append("  label ").Append(Quote(NGUIText.StripSymbols(label.text)));
            }
            else if (sprite != null)
            {
                sb.Append("  sprite ").Append(Quote(sprite.spriteName));
            }
            else if (texture != null)
            {
                sb.Append("  texture ").Append(Quote(texture.mainTexture != null ? texture.mainTexture.name : ""));
            }
        }
        foreach (UIInput input in go.GetComponents<UIInput>())
        {
            sb.Append("  input ").Append(Quote(input.value));
        }
        foreach (UIProgressBar bar in go.GetComponents<UIProgressBar>())
        {
            sb.Append("  slider ").Append(bar.value.ToString("0.00", CultureInfo.InvariantCulture));
        }
        foreach (UIToggle toggle in go.GetComponents<UIToggle>())
        {
            sb.Append("  toggle ").Append(toggle.value ? "on" : "off");
        }
        if (TakesClicks(go))
        {
            sb.Append("  [click]");
        }
        return sb.ToString();
    }

    private static bool TakesClicks(GameObject go)
    {
        if (!UICamera.IsTouchable(go))
        {
            return false;
        }
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            if (mb == null || !mb.enabled)
            {
                continue;
            }
            if (mb is UIButton)
            {
                if (((UIButton)mb).isEnabled)
                {
                    return true;
                }
            }
            else if (mb is UIImageButton)
            {
                if (((UIImageButton)mb).isEnabled)
                {
                    return true;
                }
            }
            else if (mb is UIEventTrigger || mb is UIEventListener || mb is UIToggle || mb is UIButtonMessage || HasOnClick(mb.GetType()))
            {
                return true;
            }
        }
        return false;
    }

    private static readonly Dictionary<System.Type, bool> OnClickCache_ = new Dictionary<System.Type, bool>();

    /// <summary>A game script that answers the OnClick message itself.</summary>
    private static bool HasOnClick(System.Type type)
    {
        bool has;
        if (!OnClickCache_.TryGetValue(type, out has))
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (System.Type t = type; !has && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == "OnClick" && m.GetParameters().Length == 0)
                    {
                        has = true;
                        break;
                    }
                }
            }
            OnClickCache_[type] = has;
        }
        return has;
    }

    private static string Quote(string s)
    {
        return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
    }
}
