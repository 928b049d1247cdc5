// Stand-in for the NGUI UI toolkit (Tasharen): layout and scrolling (UIGrid, UITable, UIScrollView,
// UICenterOnChild, SpringPanel). Positions are plain local positions; a scroll view moves its panel's
// transform and shifts the panel's clipOffset the other way, as NGUI does.
using System.Collections.Generic;
using UnityEngine;

// Lays out its active children in cells of cellWidth x cellHeight, ordered by name.
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    // Cells per row (Horizontal) or column (Vertical); 0 = one line.
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    // The active children, ordered by name.
    public List<Transform> GetChildList()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf)
                children.Add(t);
        }
        children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return children;
    }

    public void Reposition()
    {
        List<Transform> children = GetChildList();
        for (int i = 0; i < children.Count; ++i)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int cell = maxPerLine > 0 ? i % maxPerLine : i;
            Vector3 pos = children[i].localPosition;
            if (arrangement == Arrangement.Horizontal)
                children[i].localPosition = new Vector3(cell * cellWidth, -line * cellHeight, pos.z);
            else
                children[i].localPosition = new Vector3(line * cellWidth, -cell * cellHeight, pos.z);
        }
    }
}

// Lays out its active children in hierarchy order, in rows of `columns` (0 = one row), each cell as large as
// the child's widget, going right and down.
public class UITable : UIWidgetContainer
{
    public int columns = 0;
    public Vector2 padding = new Vector2(0f, 0f);

    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf)
                children.Add(t);
        }

        float y = 0f;
        int index = 0;
        while (index < children.Count)
        {
            int count = columns > 0 ? System.Math.Min(columns, children.Count - index) : children.Count - index;
            float x = 0f;
            float rowHeight = 0f;
            for (int c = 0; c < count; ++c)
            {
                Transform t = children[index + c];
                UIWidget w = t.GetComponent<UIWidget>();
                float width = w != null ? w.width : 0f;
                float height = w != null ? w.height : 0f;
                t.localPosition = new Vector3(x + padding.x + width * 0.5f, y - padding.y - height * 0.5f, t.localPosition.z);
                x += width + padding.x * 2f;
                rowHeight = System.Math.Max(rowHeight, height + padding.y * 2f);
            }
            y -= rowHeight;
            index += count;
        }
    }
}

// Scrolls the content of the UIPanel on its object.
public class UIScrollView : MonoBehaviour
{
    // Scrolls so that (x, y) of the content's scrollable range is in view: x 0 = left end, 1 = right end;
    // y 0 = top, 1 = bottom. An axis whose content fits the view does not move.
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel panel = GetComponent<UIPanel>();
        if (panel == null)
            return;
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null)
            sp.enabled = false;

        // Bounds of the content's widgets in the panel's space (widgets centred on their position).
        bool any = false;
        float minX = 0f, maxX = 0f, minY = 0f, maxY = 0f;
        List<Transform> open = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
            open.Add(transform.GetChild(i));
        while (open.Count > 0)
        {
            Transform t = open[open.Count - 1];
            open.RemoveAt(open.Count - 1);
            if (!t.gameObject.activeSelf)
                continue;
            for (int i = 0; i < t.childCount; ++i)
                open.Add(t.GetChild(i));
            UIWidget w = t.GetComponent<UIWidget>();
            if (w == null)
                continue;
            Vector3 p = panel.transform.InverseTransformPoint(t.position);
            float l = p.x - w.width * 0.5f, r = p.x + w.width * 0.5f;
            float b = p.y - w.height * 0.5f, top = p.y + w.height * 0.5f;
            if (!any)
            {
                minX = l; maxX = r; minY = b; maxY = top;
                any = true;
            }
            else
            {
                minX = System.Math.Min(minX, l); maxX = System.Math.Max(maxX, r);
                minY = System.Math.Min(minY, b); maxY = System.Math.Max(maxY, top);
            }
        }
        if (!any)
            return;

        Vector2 view = panel.GetViewSize();
        Vector2 clip = panel.clipOffset;
        float cx = clip.x + panel.baseClipRegion.x;
        float cy = clip.y + panel.baseClipRegion.y;
        float newX = cx, newY = cy;
        if (maxX - minX > view.x)
            newX = minX + view.x * 0.5f + x * (maxX - minX - view.x);
        if (maxY - minY > view.y)
            newY = maxY - view.y * 0.5f - y * (maxY - minY - view.y);

        float dx = cx - newX;
        float dy = cy - newY;
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(pos.x + dx, pos.y + dy, pos.z);
        panel.clipOffset = new Vector2(clip.x - dx, clip.y - dy);
    }
}

// Moves a panel's transform towards target, a little each frame, then calls onFinished.
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = new Vector3(0f, 0f, 0f);
    public float strength = 10f;
    public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
            sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    protected void Update()
    {
        Vector3 before = transform.localPosition;
        float f = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
        Vector3 after = new Vector3(
            before.x + (target.x - before.x) * f,
            before.y + (target.y - before.y) * f,
            before.z + (target.z - before.z) * f);
        float ex = after.x - target.x, ey = after.y - target.y, ez = after.z - target.z;
        bool done = ex * ex + ey * ey + ez * ez < 0.01f;
        if (done)
            after = target;
        transform.localPosition = after;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector2 clip = panel.clipOffset;
            panel.clipOffset = new Vector2(clip.x - (after.x - before.x), clip.y - (after.y - before.y));
        }

        if (done)
        {
            enabled = false;
            if (onFinished != null)
                onFinished();
        }
    }
}

// Centres the child of this object (a grid) nearest to the middle of the panel above it, by springing the
// panel; then calls onFinished.
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;

    public GameObject centeredObject { get; private set; }

    public void Recenter()
    {
        UIPanel panel = null;
        for (Transform t = transform; t != null && panel == null; t = t.parent)
            panel = t.GetComponent<UIPanel>();

        // The middle of the view in the panel's space (without a panel: this object's origin).
        float cx = 0f, cy = 0f;
        if (panel != null)
        {
            cx = panel.clipOffset.x + panel.baseClipRegion.x;
            cy = panel.clipOffset.y + panel.baseClipRegion.y;
        }

        Transform closest = null;
        float best = float.MaxValue;
        float px = 0f, py = 0f;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf)
                continue;
            Vector3 p = panel != null ? panel.transform.InverseTransformPoint(t.position) : t.localPosition;
            float d = (p.x - cx) * (p.x - cx) + (p.y - cy) * (p.y - cy);
            if (d < best)
            {
                best = d;
                closest = t;
                px = p.x;
                py = p.y;
            }
        }
        if (closest == null)
            return;
        centeredObject = closest.gameObject;

        if (panel == null)
        {
            if (onFinished != null)
                onFinished();
            return;
        }
        Vector3 pos = panel.transform.localPosition;
        SpringPanel.Begin(panel.gameObject, new Vector3(pos.x + cx - px, pos.y + cy - py, pos.z), springStrength).onFinished = onFinished;
    }
}
