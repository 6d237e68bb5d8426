/*
 * Shows one save slot and acts on it. UpdateInfo reads the file's presence, the icon and the text
 * for the slot's ID from SaveLoadManager. It then shows or hides the info, the empty-slot tip and
 * the rewrite button by slot type and AllowSave. A click loads an existing save, or opens a name
 * popup for an empty manual slot and saves there. When CanLoad refuses the ID, a message is shown
 * instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;

public class SaveSlotData : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Not serialized, so each instance starts as true until the owning panel sets it.
    /// </summary>
    [NonSerialized]
    public bool AllowSave = true;
    public bool Exists;
    public string Id;
    /// <summary>
    /// Type letter from SaveLoadManager; the code here handles "A", "M" and "E".
    /// </summary>
    public string SlotType;
    public Image Icon;
    public Text Info;
    public GameObject Tip;
    public GameObject RewriteBtn;

    #region Buton Calbacks
    public void LoadFromSlot()
    {
        if (SaveLoadManager.CanLoad(Id))
        {
            // The file must also exist; if CanLoad passes but no file is found, the click does
            // nothing.
            if (File.Exists(SaveLoadManager.GetFilePath(Id)))
            {
                LayersManager.GetLayer<IngameMenuLayer>().Header.Close();
                SaveLoadManager.LoadFromSlot(Id);
            }
        }
        else
        {
            // The episode number picks the message key; 2 gives "popup.load_error_dlc_2.message".
            var nextDLC = SaveLoadManager.GetEpisodeNum(Id);
            var msg = LayersManager.Push<MessageLayer>();
            msg.Initialize(
                OwlLocalization.GetLocalizedText("popup.load_error_dlc.header"),
                OwlLocalization.GetLocalizedText("popup.load_error_dlc_" + (nextDLC) + ".message"),
                null,
                false,
                new Fungus.ShowMessage.ButtonSetting[] {
                    new Fungus.ShowMessage.ButtonSetting() {
                        // The single OK button's event has no listeners.
                        TextId = "popup.help.ok",
                        Event = new UnityEngine.Events.UnityEvent()
                    }
                },
                null, false);
            LayersManager.Top<MessageLayer>();
        }
    }

    public void SaveToSlot()
    {
        var layer = LayersManager.Push<PopupSaveLayer>();
        // The save happens only when the popup calls back with a name; the header closes after
        // saving.
        layer.Initialize(name => {
            SaveLoadManager.SaveToSlot(Id, name);
            LayersManager.GetLayer<IngameMenuLayer>().Header.Close();
        });
    } 
    #endregion

    /// <summary>
    /// Sets the ID and caches its type before refreshing; the overload without an argument expects
    /// Id and SlotType to be set already.
    /// </summary>
    public void UpdateInfo(string id)
    {
        Id = id;
        SlotType = SaveLoadManager.GetSlotType(Id);
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        Exists = File.Exists(SaveLoadManager.GetFilePath(Id));
        Icon.sprite = SaveLoadManager.GetSlotIcon(Id);
        Info.text = SaveLoadManager.GetSlotInfo(Id);
        // Info shows for existing saves and always for "E" slots. The tip shows for empty manual
        // slots and the rewrite button for filled ones, both only while saving is allowed.
        Info.gameObject.SetActive(Exists || SlotType == "E");
        Tip.SetActive(!Exists && AllowSave && SlotType == "M");
        RewriteBtn.SetActive(Exists && AllowSave && SlotType == "M");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Existing saves load even when saving is locked; a click on an empty non-manual slot does
        // nothing.
        if (Exists)
        {
            LoadFromSlot();
        }
        else if (SlotType == "M" && AllowSave)
        {
            SaveToSlot();
        }
    }
}
