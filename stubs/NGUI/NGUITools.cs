// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Helpers the game calls: adding children, colliders sized to widgets, destroying at once from the tree.</summary>
public static class NGUITools
{
    /// <summary>A new empty child of parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        Attach(parent, go);
        return go;
    }

    /// <summary>A copy of prefab made a child of parent, at its origin with unit scale, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null)
        {
            return AddChild(parent);
        }
        GameObject go = Object.Instantiate(prefab) as GameObject;
        Attach(parent, go);
        return go;
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (go == null || parent == null)
        {
            return;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>A BoxCollider on go covering its widgets (kept if there is one already).</summary>
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null)
        {
            return null;
        }
        BoxCollider box = FindOn<BoxCollider>(go);
        if (box == null)
        {
            box = go.AddComponent<BoxCollider>();
        }
        Vector3 min, max;
        if (NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform, out min, out max))
        {
            box.center = (min + max) * 0.5f;
            Vector3 size = max - min;
            size.z = 0f;
            box.size = size;
        }
        return box;
    }

    /// <summary>Takes a GameObject out of its parent at once (so layouts no longer see it), then destroys it.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.transform.parent = null;
        }
        Object.Destroy(obj);
    }

    /// <summary>The first T already on go, or null; never adds one (unlike GetComponent on a placeholder).</summary>
    public static T FindOn<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        T[] all = go.GetComponents<T>();
        return all != null && all.Length > 0 ? all[0] : null;
    }

    /// <summary>Turns the colliders already on go on or off (a button without an enabled collider takes no touch).</summary>
    public static void SetColliders(GameObject go, bool on)
    {
        foreach (Collider c in go.GetComponents<Collider>())
        {
            c.enabled = on;
        }
    }

    /// <summary>go and its ancestors are active.</summary>
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }
}

/// <summary>Layout maths: pivot offsets and widget bounds.</summary>
public static class NGUIMath
{
    public static float Floor(float f) => (float)System.Math.Floor(f);
    public static float Round(float f) => (float)System.Math.Round(f);
    public static int RoundToInt(float f) => (int)System.Math.Round(f);
    public static float Sin(float f) => (float)System.Math.Sin(f);
    public static float Min(float a, float b) => a < b ? a : b;

    /// <summary>a to b by t, t clamped to 0..1.</summary>
    public static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * Mathf.Clamp01(t);
    }

    /// <summary>Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom)
        {
            v.x = 0.5f;
        }
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight)
        {
            v.x = 1f;
        }
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right)
        {
            v.y = 0.5f;
        }
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight)
        {
            v.y = 1f;
        }
        return v;
    }

    /// <summary>
    /// Bounds of the enabled widgets of active objects under content (content included), in relativeTo's space
    /// (relativeTo is content or one of its ancestors). False when there is no widget.
    /// </summary>
    public static bool CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
    {
        min = Vector3.zero;
        max = Vector3.zero;
        bool found = false;
        if (content == null || !content.gameObject.activeInHierarchy)
        {
            return false;
        }
        List<UIWidget> widgets = new List<UIWidget>();
        CollectWidgets(content, widgets);
        foreach (UIWidget w in widgets)
        {
            Vector2 po = w.pivotOffset;
            float x0 = -po.x * w.width;
            float y0 = -po.y * w.height;
            float x1 = x0 + w.width;
            float y1 = y0 + w.height;
            Vector3[] corners = { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
            foreach (Vector3 c in corners)
            {
                Vector3 p = ToAncestorSpace(w.transform, relativeTo, c);
                if (!found)
                {
                    min = p;
                    max = p;
                    found = true;
                }
                else
                {
                    min = new Vector3(NGUIMath.Min(min.x, p.x), NGUIMath.Min(min.y, p.y), NGUIMath.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
            }
        }
        return found;
    }

    private static void CollectWidgets(Transform t, List<UIWidget> widgets)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        foreach (UIWidget w in t.GetComponents<UIWidget>())
        {
            if (w.enabled)
            {
                widgets.Add(w);
            }
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            CollectWidgets(t.GetChild(i), widgets);
        }
    }

    private static Vector3 ToAncestorSpace(Transform from, Transform ancestor, Vector3 p)
    {
        for (Transform t = from; t != null && t != ancestor; t = t.parent)
        {
            p = t.localRotation * Vector3.Scale(p, t.localScale) + t.localPosition;
        }
        return p;
    }
}
