/*
 * Builds 40 slot buttons in Awake from SaveLoadManager.Slots and puts each under the auto, manual
 * or arc container by its type. It refreshes them all on every enable. SetSimpleBgr swaps the
 * backgrounds and the restart button and locks saving on every slot. OnRestart starts a new game
 * from "Day01" when DLC 1 is installed, and otherwise asks whether to install it.
 */
using UnityEngine;
using Fungus;
using GalveLia;
using System;

public class SavesPanel : MonoBehaviour
{

    /// <summary>
    /// Copied into each slot only in Awake; later changes reach the slots through LockSaving.
    /// </summary>
    [NonSerialized]
    public bool AllowSave = true;
    private SaveSlotData[] _slots;
    public Transform AutoSlots;
    public Transform ManualSlots;
    public Transform[] ArcsSlots;
    public GameObject Bgr1;
    public GameObject Bgr2;
    public GameObject Bgr3;
    public GameObject RestartButton;

    public void SetSimpleBgr(bool set)
    {
        Bgr1.SetActive(!set);
        Bgr2.SetActive(!set);
        Bgr3.SetActive(set);
        RestartButton.SetActive(!set);
        // Saving is locked whatever value set has.
        AllowSave = false;
        LockSaving();
    }

    /// <summary>
    /// Needs Awake to have run, since _slots is built only there.
    /// </summary>
    public void LockSaving()
    {
        foreach (var slot in _slots)
        {
            slot.AllowSave = false;
            slot.UpdateInfo();
        }
    }

    public SaveSlotData SlotPrefab;

    void Awake ()
    {

        // SaveLoadManager.Slots must hold at least 40 IDs, or the indexing below fails.
        _slots = new SaveSlotData[40];

        for (int i = 0; i < 40; i++)
        {
            var slotObj = Instantiate(SlotPrefab);
            _slots[i] = slotObj;
            slotObj.AllowSave = AllowSave;
            slotObj.UpdateInfo(SaveLoadManager.Slots[i]);
            // A slot whose type matches none of the three cases stays without a parent.
            switch (SaveLoadManager.GetSlotType(slotObj.Id))
            {
                case "A":
                    slotObj.transform.SetParent(AutoSlots);
                    break;
                case "M":
                    slotObj.transform.SetParent(ManualSlots);
                    break;
                case "E":
                    // GetArc gives the index into ArcsSlots, which must be in range.
                    slotObj.transform.SetParent(ArcsSlots[SaveLoadManager.GetArc(slotObj.Id)]);
                    break;
            }
            // SetParent keeps the world transform by default, so the scale is reset to one
            // afterwards.
            slotObj.transform.localScale = Vector3.one;
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            _slots[i].UpdateInfo();    
        }
    }

    public void OnRestart() {
        // Without DLC 1 installed, a message offers to install it: yes calls InstallDlc(1), and no
        // has an empty event.
        if(DLCManager.GetStatus(1) != DLCStatus.Installed) {
            var evt = new UnityEngine.Events.UnityEvent();
            evt.AddListener(() => DLCManager.InstallDlc(1));
            LayersManager.Push<MessageLayer>().Initialize(
                OwlLocalization.GetLocalizedText("popup.no_dlc1.header"),
                OwlLocalization.GetLocalizedText("popup.no_dlc1.text"),
                null,
                false,
                new ShowMessage.ButtonSetting[] {
                    new ShowMessage.ButtonSetting() {
                        TextId = "popup.save_load.yes",
                        Event = evt
                    },
                    new ShowMessage.ButtonSetting() {
                        TextId = "popup.save_load.no",
                        Event = new UnityEngine.Events.UnityEvent()
                    }
                },
                null, 
                true
            );
        } else {
            LayersManager.GetLayer<IngameMenuLayer>().Header.Close();
            // Variables are cleared before the first scene loads, so the new game starts from an
            // empty state.
            VariablesManager.Clear();
            LayersManager.GetLayer<LoadingLayer>().Instantiate("Day01", null, null);
        }
    }
}
