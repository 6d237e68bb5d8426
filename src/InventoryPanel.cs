/*
 * Rebuilds the inventory list each time the panel is enabled, with one slot per item from
 * ItemsManager, and draws every slot as received.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPanel : ScrollRectPanel
{
    public InventorySlot SlotPrefab;

    protected void OnEnable()
    {
        DrawSlots(ItemsManager.Instance.GetModels(true).ToArray());
    }

    public void DrawSlots(Item[] items)
    {
       
        // Clears the earlier slots first, so enabling the panel again does not add duplicates.
        RemoveSlots();

        for (int i = 0; i < items.Length; i++)
        {
            var slotObj = Instantiate(SlotPrefab);
            slotObj.gameObject.SetActive(true);
            slotObj.Set(items[i], true);
            slotObj.transform.SetParent(_content, false);
        }
    }
}
