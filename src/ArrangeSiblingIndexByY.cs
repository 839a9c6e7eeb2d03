/*
 * Context-menu tool that sorts ToArrangeItems by world Y, stores the result in SortedItems, and
 * writes each item's sibling index from that sorted order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ArrangeSiblingIndexByY : MonoBehaviour
{
    public GameObject[] ToArrangeItems;
    public ArrangeType Order;

    [Space]
    public List<GameObject> SortedItems;

    [ContextMenu("Arrange Items")]
	public void ArrangeItems()
    {
        this.SortedItems = this.ToArrangeItems.OrderBy(x => x.transform.position.y).ToList();
        for (int i = 0; i < this.SortedItems.Count; i++)
        {
            if (this.Order == ArrangeType.ASCENDING)
            {
                this.SortedItems[i].transform.SetSiblingIndex(i);
            }
            else 
            {
                // Descending mirrors the index: with 3 items, the lowest (i = 0) gets index 2 and
                // the highest gets 0.
                this.SortedItems[i].transform.SetSiblingIndex(this.SortedItems.Count - 1 - i);
            } 
        }
    }
}
