/*
 * Fills the scroll content with one slot per achievement each time the panel is enabled, and hides
 * the details dialogue. Clicking a slot shows that achievement's icon, name and text in the
 * dialogue.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsPanel : ScrollRectPanel
{
    public AchievementSlot SlotPrefab;
    public GameObject IconDialogue;
    public Image Icon;
    public Text Title;
    public Text Description;

    public Scrollbar Scroll;

    protected void OnEnable()
    {
        DrawSlots(AchievementsManager.Instance.GetModels(false).ToArray());
        IconDialogue.SetActive(false);
    }

    public void DrawSlots(Achievement[] achs)
    {
        // Old slots are destroyed first, so enabling the panel again does not stack duplicate
        // entries.
        RemoveSlots();

        for (int i = 0; i < achs.Length; i++)
        {
            var slotObj = Instantiate(SlotPrefab).GetComponent<AchievementSlot>();
            // The copy is activated because RemoveSlots destroys only active children; an inactive
            // copy would never be cleared.
            slotObj.gameObject.SetActive(true);
            slotObj.Set(achs[i], AchievementsManager.Instance.IsReceived(achs[i].ID));
            // Passing false keeps the prefab's local layout values instead of its world position.
            slotObj.transform.SetParent(_content, false);
            slotObj.Clicked += NewSlot_Clicked;
        }
    }


    private void NewSlot_Clicked(Achievement ach)
    {
        IconDialogue.SetActive(true);
        Icon.sprite = ach.Icon;
        Title.text = OwlLocalization.GetLocalizedText(ach.ID + ".name");
        Description.text = OwlLocalization.GetLocalizedText(ach.ID + ".text");
    }
}
