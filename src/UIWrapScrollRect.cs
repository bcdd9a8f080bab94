/*
 * Lays out a fixed pool of item slots under a ScrollRect's content and, while it is flicked
 * horizontally, moves whole lines of slots from one end to the other so a few slots stand for a
 * long or endless list. Start and Reposition collect, number and place the slots on a grid.
 * OnScrolling reads the velocity and calls the swap methods, which give each moved slot the
 * realIndex next to the opposite end and keep child order matching realIndex order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[AddComponentMenu("UISystem/Optimize/UIWrapScrollRect")]
public class UIWrapScrollRect : MonoBehaviour
{
    public RectTransform Content { get { return scrollRect.content; } }
    /// <summary>
    /// An Unrestricted rect counts as endless, so the swaps skip their bounds checks and realIndex
    /// may pass totalItem or go below zero.
    /// </summary>
    public bool IsInfinity { get { return scrollRect.movementType == ScrollRect.MovementType.Unrestricted;} }

    public ScrollRect scrollRect;
    public UIWrapScrollRectItem[] items;
    public Vector2 gap;
    /// <summary>
    /// Slots per line; OnValidate keeps it at least 1 because Reposition and the swaps divide and
    /// take modulo by it.
    /// </summary>
    public int maxPerLine = 0;

    public int itemSize = 100;
    public int totalItem = 100;

    public Vector2 ScrollNormalizePos
    {
        get { return new Vector2(scrollRect.horizontalNormalizedPosition, scrollRect.verticalNormalizedPosition); }
        set { scrollRect.normalizedPosition = value; }
    }

    public Transform FirstItem
    {
        get
        {
			return scrollRect.content.GetChild(0);
        }
    }

    public Transform LastItem
    {
        get
        {
            int lastChildIndex = scrollRect.content.childCount - 1;
            return scrollRect.content.GetChild(lastChildIndex);
        }
    }

    /// <summary>
    /// Bounds come from the viewport width: Left is minus half the width and Right is one and a
    /// half widths. OnScrolling compares slot positions, taken into the scroll rect's local space,
    /// against them.
    /// </summary>
    public float Left
    {
        get
        {
            float halfWidth = scrollRect.transform.AsRectTransform().GetWidth() / 2;
            return -halfWidth;
        }
    }
    public float Right
    {
        get
        {
            float width = scrollRect.transform.AsRectTransform().GetWidth();
            return width + width / 2;
        }
    }

    void Start()
    {
        scrollRect.onValueChanged.AddListener(OnScrolling);
        items = scrollRect.content.GetComponentsInChildren<UIWrapScrollRectItem>(true);

        System.Array.Sort(items, (a, b) => { return a.Depth.CompareTo(b.Depth); });

        for (int i = 0; i < items.Length; i++)
        {
            items[i].localIndex = i;
            items[i].realIndex = i;
            items[i].name = i.ToString("000");
        }
        Reposition();
    }

    void OnValidate()
    {
        maxPerLine = Mathf.Clamp(maxPerLine, 1, int.MaxValue);
        Reposition();
    }

    void Reposition()
    {
        // For itemSize 100, gap.x 10, totalItem 100 and maxPerLine 2 this is 110 * 100 / 2 = 5500.
        Content.SetWidth((itemSize + gap.x) * totalItem / maxPerLine);
        items = scrollRect.content.GetComponentsInChildren<UIWrapScrollRectItem>(true);

        Array.Sort(items, (a, b) => { return a.Depth.CompareTo(b.Depth); });

        for (int i = 0; i < items.Length; i++)
        {
            items[i].localIndex = i;
            items[i].realIndex = i;
            items[i].name = i.ToString("000");
        }

        int line = 0;
        int currentLine = 0;
		for (int i = 0; i < items.Length; i++)
        {
			UIWrapScrollRectItem item = items[i];
            Vector2 pos = scrollRect.horizontal ? new Vector2((itemSize + gap.x) * line + itemSize * 0.5f, -(itemSize + gap.y) * currentLine)
                                               : new Vector2((itemSize + gap.x) * currentLine + itemSize * 0.5f, -(itemSize + gap.y) * line);
            item.transform.AsRectTransform().SetPositionOfPivot(pos);
            if (maxPerLine > 0)
            {
                if (++currentLine >= maxPerLine)
                {
                    currentLine = 0;
                    ++line;
                }
            }
        }
    }

    void OnScrolling(Vector2 pos)
    {
        if (scrollRect.horizontal)
        {
            // Nothing moves below 1 unit per second. Past that, velocity under -1 recycles the
            // first line to the end once it passes Left, and velocity over 1 recycles the last
            // line to the front once it passes Right.
            if (Mathf.Abs(scrollRect.velocity.x) > 1)
            {

                if (scrollRect.velocity.x < 1)
                {
                    if (FirstItem)
                    {
                        Vector3 firstPos = scrollRect.transform.InverseTransformPoint(FirstItem.position);
                        if (firstPos.x < Left)
                        {
                            for (int i = 0; i < maxPerLine; i++)
                            {
                                SwapFirstToLast();
                            }
                        }
                    }
                }
                if (scrollRect.velocity.x > 1)
                {
                    if (LastItem)
                    {
                        Vector3 lastPos = scrollRect.transform.InverseTransformPoint(LastItem.position);
                        if (lastPos.x > Right)
                        {
                            for (int i = 0; i < maxPerLine; i++)
                            {
                                SwapLastToFirst();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The first child takes the index after the last child, moves to that index's grid cell and
    /// becomes the last child, since SetSiblingIndex with the last child's index shifts the others
    /// down one. A bounded list stops once the last slot holds totalItem - 1.
    /// </summary>
    public void SwapFirstToLast()
    {
        UIWrapScrollRectItem first = FirstItem.GetComponent<UIWrapScrollRectItem>();
        UIWrapScrollRectItem last = LastItem.GetComponent<UIWrapScrollRectItem>();
        if(!IsInfinity && last && last.realIndex >= totalItem - 1)
        {
            return;
        }

        first.realIndex = last.realIndex + 1;
        // Column is realIndex / maxPerLine rounded down: realIndex 5, maxPerLine 2, itemSize 100
        // and gap.x 10 give column 2 and x = 220 + 50 = 270; realIndex -1 gives column -1.
        Vector2 position = new Vector2(Mathf.FloorToInt((float)first.realIndex / maxPerLine) * (itemSize + gap.x) + itemSize * 0.5f, 0);
        position.y = (first.DataIndex % maxPerLine) * -(itemSize + gap.y);
        first.transform.localPosition = position;
        first.transform.SetSiblingIndex(last.transform.GetSiblingIndex());
    }

    /// <summary>
    /// Mirror of SwapFirstToLast: the last child takes the index before the first child and becomes
    /// child 0, and a bounded list stops at index 0.
    /// </summary>
    public void SwapLastToFirst()
    {
        UIWrapScrollRectItem first = FirstItem.GetComponent<UIWrapScrollRectItem>();
        UIWrapScrollRectItem last = LastItem.GetComponent<UIWrapScrollRectItem>();
        if (!IsInfinity && first && first.realIndex <= 0)
        {
            return;
        }

        last.realIndex = first.realIndex - 1;
        Vector2 position = new Vector2(Mathf.FloorToInt((float)last.realIndex / maxPerLine) * (itemSize + gap.x) + itemSize * 0.5f, 0);
        position.y = (last.DataIndex % maxPerLine) * -(itemSize + gap.y);
        last.transform.localPosition = position;
        last.transform.SetSiblingIndex(first.transform.GetSiblingIndex());
    }


    /// <summary>
    /// Draws the viewport and content rects and the scroll state as red labels, with buttons that
    /// run one swap each.
    /// </summary>
    void OnGUI()
    {
        GUI.skin.label.normal.textColor = Color.red;

        RectTransform rtr = scrollRect.transform as RectTransform;
        RectTransform rtrContent = scrollRect.content.transform as RectTransform;

        Rect viewportRect = rtr.rect;
        GUILayout.Label(new GUIContent(viewportRect.ToString()));

        GUILayout.Label(new GUIContent(rtrContent.rect.ToString()));

        GUILayout.Label(new GUIContent("cPos: " + scrollRect.normalizedPosition.ToString()));
        GUILayout.Label(new GUIContent("vPos: " + ScrollNormalizePos.ToString()));
        GUILayout.Label(new GUIContent("scrollSensitivity: " + scrollRect.scrollSensitivity.ToString()));
        GUILayout.Label(new GUIContent("scrollVelocity: " + scrollRect.velocity.ToString()));
        if (GUILayout.Button("Swap F-L"))
        {
            SwapFirstToLast();
        }
        if (GUILayout.Button("Swap L-F"))
        {
            SwapLastToFirst();
        }
    }
}
