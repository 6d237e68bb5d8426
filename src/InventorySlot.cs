/*
 * Shows an item as a list entry: its localized name and icon, greyed with a lock when not
 * received. A click opens the book-reading layer for the item's ID.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour
{

    public Text Title;
    public Image IconImage;
    public Image LockImage;
    public Item ItemModel;

    public Color LockColor = Color.gray;
    public Color UnlockColor = Color.white;

    public void Set(Item itemModel, bool received)
    {
        ItemModel = itemModel;
        Title.text = OwlLocalization.GetLocalizedText(itemModel.ID + ".name");
        IconImage.sprite = itemModel.Icon;
        IconImage.color = received ? UnlockColor : LockColor;
        LockImage.gameObject.SetActive(!received);
    }

    public void OnClick()
    {
        // Uses the stored model's ID, so Set must have run before any click.
        LayersManager.Push<ReadBookLayer>().ShowBook(ItemModel.ID);
    }
}
