/*
 * One recycled slot of a UIWrapScrollRect. localIndex is the slot's own number, realIndex the list
 * position it currently stands for (endless lists let it go below zero or past the end), and
 * DataIndex the entry of the data list it shows: realIndex wrapped into 0..totalItem-1.
 */
using UnityEngine;

public class UIWrapScrollRectItem : MonoBehaviour
{
    [HideInInspector]
    public int localIndex;
    [HideInInspector]
    public int realIndex;

    /// <summary>Sort key of the slots: their order under the content.</summary>
    public int Depth
    {
        get { return transform.GetSiblingIndex(); }
    }

    public int DataIndex
    {
        get
        {
            UIWrapScrollRect wrap = GetComponentInParent<UIWrapScrollRect>();
            int total = wrap != null ? wrap.totalItem : 0;
            if (total <= 0)
            {
                return realIndex;
            }
            return ((realIndex % total) + total) % total;
        }
    }
}
