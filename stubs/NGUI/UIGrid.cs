// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out in fixed cells. It repositions at Start, and in the Update after it is enabled
/// (enabled = true or repositionNow = true), then disables itself; Reposition() does it at once.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                enabled = true;
            }
        }
    }

    /// <summary>The children that take part in the layout, in layout order.</summary>
    public List<Transform> GetChildList()
    {
        return NGUILayout.Children(transform, hideInactive, sorting);
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    /// <summary>Cell i goes to (column * cellWidth, -row * cellHeight); a line holds maxPerLine cells (0: no limit).</summary>
    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0;
        int y = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

/// <summary>
/// Lays its children out in a table whose cells fit each child's widgets: top to bottom (or bottom to top),
/// 'columns' per row (0: all in one row). Repositions like UIGrid: at Start, in the Update after being enabled,
/// or at once with Reposition(). columns is 1 until set: the game's tables are lists.
/// </summary>
public class UITable : MonoBehaviour
{
    public enum Direction
    {
        Down,
        Up,
    }

    public int columns = 1;
    public Direction direction = Direction.Down;
    public UIGrid.Sorting sorting = UIGrid.Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                enabled = true;
            }
        }
    }

    public List<Transform> GetChildList()
    {
        return NGUILayout.Children(transform, hideInactive, sorting);
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        int count = list.Count;
        if (count == 0)
        {
            return;
        }
        int cols = columns > 0 ? columns : count;
        int rows = (count + cols - 1) / cols;
        Vector3[] mins = new Vector3[count];
        Vector3[] maxs = new Vector3[count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < count; ++i)
        {
            Transform t = list[i];
            Vector3 mn, mx;
            if (!NGUIMath.CalculateRelativeWidgetBounds(t, t, out mn, out mx))
            {
                mn = Vector3.zero;
                mx = Vector3.zero;
            }
            mins[i] = Vector3.Scale(mn, t.localScale);
            maxs[i] = Vector3.Scale(mx, t.localScale);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], maxs[i].x - mins[i].x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], maxs[i].y - mins[i].y);
        }
        float yOffset = 0f;
        for (int r = 0; r < rows; ++r)
        {
            float xOffset = 0f;
            for (int c = 0; c < cols; ++c)
            {
                int i = r * cols + c;
                if (i >= count)
                {
                    break;
                }
                Transform t = list[i];
                Vector3 pos = t.localPosition;
                pos.x = xOffset + padding.x - mins[i].x;
                pos.y = direction == Direction.Down
                    ? -(yOffset + padding.y) - maxs[i].y
                    : yOffset + padding.y - mins[i].y;
                t.localPosition = pos;
                xOffset += colWidth[c] + padding.x * 2f;
            }
            yOffset += rowHeight[r] + padding.y * 2f;
        }
    }
}

/// <summary>Child lists shared by UIGrid and UITable.</summary>
internal static class NGUILayout
{
    public static List<Transform> Children(Transform parent, bool hideInactive, UIGrid.Sorting sorting)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf)
            {
                list.Add(t);
            }
        }
        if (sorting == UIGrid.Sorting.Alphabetic)
        {
            StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
        }
        else if (sorting == UIGrid.Sorting.Horizontal)
        {
            StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        }
        else if (sorting == UIGrid.Sorting.Vertical)
        {
            StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        }
        return list;
    }

    private static void StableSort(List<Transform> list, System.Comparison<Transform> cmp)
    {
        List<KeyValuePair<int, Transform>> keyed = new List<KeyValuePair<int, Transform>>();
        for (int i = 0; i < list.Count; ++i)
        {
            keyed.Add(new KeyValuePair<int, Transform>(i, list[i]));
        }
        keyed.Sort((a, b) =>
        {
            int c = cmp(a.Value, b.Value);
            return c != 0 ? c : a.Key.CompareTo(b.Key);
        });
        for (int i = 0; i < list.Count; ++i)
        {
            list[i] = keyed[i].Value;
        }
    }
}
