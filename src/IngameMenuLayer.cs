/*
 * Drives the in-game menu. Its header has five toggles: four open the settings, library,
 * achievements and saves panels, and one pushes an exit confirmation layer. A popup dialog also
 * appears when an achievement or item is granted. Each Show method changes one panel and then
 * UpdateStateByShow recomputes State from what is open, while Hide closes one thing per call in a
 * fixed priority order. Toggles become interactable as their tutorials are completed, and a static
 * list of input allowers, shared by all instances, lets other objects veto clicks and submits.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IngameMenuLayer : LayerBase
{
    /// <summary>
    /// Unknown is the field's default value. Closed is set on instantiation, and UpdateStateByShow,
    /// HideAll and Hide set Opened and the panel states.
    /// </summary>
    public enum IMLState
    {
        Unknown = 0,
        Closed,
        Opening,
        Opened,
        Settings,
        Library,
        Achievements,
        Saves,
        BookOpened,
        AchievementOpened,
        ConfirmExit,
    }

    public HeaderPanel Header;
    public GameObject SettingsPanel;
    public GameObject ItemsPanel;
    public GameObject AchievementsPanel;
    public IconDialoguePanel IconDialog;
    public GameObject SavesPanel;
    public GameObject DebugPanel;
    public RectTransform TutorialPlace;

    public Toggle ExitToggle;
    public Toggle SettingsToggle;
    public Toggle ItemsToggle;
    public Toggle AchievementsToggle;
    public Toggle SavesToggle;

    public RectTransform SettingsPrefab;
    public RectTransform AchievementsPrefab;
    public RectTransform SavesPrefab;

    public Button CloseButton;

    private AchievementsPanel _achievementsPanel;
    private IMLState _state;
    /// <summary>
    /// Every assignment also updates CloseButton, which is disabled only while Closed, so State
    /// should be set through this property rather than through _state.
    /// </summary>
    public IMLState State
    {
        get { return _state; }
        set
        {
            _state = value;
            CloseButton.enabled = _state != IMLState.Closed;
        }
    }

    public override VisibilityType Visibility
    {
        get { return VisibilityType.NeverHiding; }
    }

    /// <summary>
    /// The debug panel's visibility is re-read from DebugCanvas.IsShow each time the layer floats
    /// up, not cached.
    /// </summary>
    internal override void OnFloatUp()
    {
        base.OnFloatUp();
        DebugPanel.SetActive(DebugCanvas.IsShow);
    }

    protected override void OnInstantiate()
    {
        base.OnInstantiate();

        // The prefabs must be instantiated before the lookup below, which searches the new
        // instances. Passing true to that lookup includes inactive objects, so the achievements
        // panel is found even while hidden.
        InstantiatePanel(SettingsPrefab, SettingsPanel.transform);
        InstantiatePanel(AchievementsPrefab, AchievementsPanel.transform);
        InstantiatePanel(SavesPrefab, SavesPanel.transform);

        _achievementsPanel = AchievementsPanel.GetComponentInChildren<AchievementsPanel>(true);

        // These subscriptions on static events are removed in OnDestroy.
        AchievementsManager.AchievementReceived += AchievementsManager_AchievementReceived;
        ItemsManager.ItemAdded += ItemManager_ItemAdded;

        // Sets toggle availability from tutorial progress before the menu is used.
        CheckTutorials();

        // Set last, so the State setter disables CloseButton for the closed menu.
        State = IMLState.Closed;
    }

    private void OnDestroy()
    {
        AchievementsManager.AchievementReceived -= AchievementsManager_AchievementReceived;
        ItemsManager.ItemAdded -= ItemManager_ItemAdded;
    }

    /// <summary>
    /// Reparents a new prefab instance under subPanel and resets its scale, position and size. With
    /// sizeDelta at zero, a rect whose anchors stretch to the parent fills it exactly.
    /// </summary>
    private void InstantiatePanel(RectTransform prefab, Transform subPanel)
    {
        var sub = Instantiate<RectTransform>(prefab);
        sub.SetParent(subPanel);
        sub.localScale = Vector3.one;
        sub.position = Vector3.zero;
        sub.anchoredPosition = Vector3.zero;
        sub.sizeDelta = Vector3.zero;
    }

    /// <summary>
    /// Each toggle is interactable only once its matching tutorial id is reported completed.
    /// FinishTutorial marks all four and calls this again.
    /// </summary>
    public void CheckTutorials()
    {
        EnableSettings(TutorialManager.GetTutorCompleted("tut_menu_settings"));
        EnableItems(TutorialManager.GetTutorCompleted("tut_menu_library"));
        EnableAchievements(TutorialManager.GetTutorCompleted("tut_menu_achievements"));
        EnableSaves(TutorialManager.GetTutorCompleted("tut_menu_saves"));
    }

    /// <summary>
    /// Handles a granted achievement by finding its model and localizing the key made of the
    /// model's ID plus ".name". It then passes continueAction on to the dialog, leaving the dialog
    /// to resume whoever raised the event.
    /// </summary>
    private void AchievementsManager_AchievementReceived(string id, Action continueAction)
    {
        var model = AchievementsManager.Instance.GetModel(id);
        var text = OwlLocalization.GetLocalizedText(model.ID + ".name");
        IconDialog.ShowAchievment(model.Icon, text, continueAction);
    }

    /// <summary>
    /// Same flow for items, using the items manager's model and IconDialog.ShowItem.
    /// </summary>
    private void ItemManager_ItemAdded(string id, Action continueAction)
    {
        var model = ItemsManager.Instance.GetModel(id);
        var text = OwlLocalization.GetLocalizedText(model.ID + ".name");
        IconDialog.ShowItem(model.Icon, text, continueAction);
    }

    /// <summary>
    /// true pushes the exit confirmation layer and instantiates it with false, and false pops it.
    /// State is recomputed afterwards, so it reads ConfirmExit while that layer is on the stack.
    /// </summary>
    public void ShowExit(bool show)
    {
        if (show == true)
        {
            var layer = LayersManager.Push<ExitConfirmLayer>();
            layer.Instantiate(false);
        }
        else
        {
            LayersManager.Pop<ExitConfirmLayer>();
        }

        UpdateStateByShow();
    }

    /// <summary>
    /// Several panels can be active at once, so UpdateStateByShow chooses which one State reports.
    /// </summary>
    public void ShowSettings(bool show)
    {
        SettingsPanel.SetActive(show);
        UpdateStateByShow();
    }

    public void ShowItems(bool show)
    {
        ItemsPanel.SetActive(show);
        UpdateStateByShow();
    }

    public void ShowAchievements(bool show)
    {
        AchievementsPanel.SetActive(show);
        UpdateStateByShow();
    }

    public void ShowSaves(bool show)
    {
        SavesPanel.SetActive(show);
        UpdateStateByShow();
    }

    /// <summary>
    /// Checks in priority order: exit layer, settings, library, achievements, saves. For example,
    /// settings and saves both active gives Settings, and nothing open gives Opened.
    /// </summary>
    private void UpdateStateByShow()
    {
        DebugPanel.SetActive(DebugCanvas.IsShow);

        if (LayersManager.Contains<ExitConfirmLayer>())
            State = IMLState.ConfirmExit;
        else if (SettingsPanel.activeSelf)
            State = IMLState.Settings;
        else if (ItemsPanel.activeSelf)
            State = IMLState.Library;
        else if (AchievementsPanel.activeSelf)
            State = IMLState.Achievements;
        else if (SavesPanel.activeSelf)
            State = IMLState.Saves;
        else
            State = IMLState.Opened;
    }

    /// <summary>
    /// Only unchecks the toggles; unlike HideAll, panels and the exit layer are left as they are.
    /// </summary>
    public void SetAllToglessOff()
    {
        ExitToggle.isOn = false;
        SettingsToggle.isOn = false;
        ItemsToggle.isOn = false;
        AchievementsToggle.isOn = false;
        SavesToggle.isOn = false;
    }

    /// <summary>
    /// Closes every panel and the exit layer, unchecks all toggles and sets Opened directly instead
    /// of going through UpdateStateByShow.
    /// </summary>
    public void HideAll()
    {
        LayersManager.Pop<ExitConfirmLayer>();
        SettingsPanel.SetActive(false);
        ItemsPanel.SetActive(false);
        AchievementsPanel.SetActive(false);
        SavesPanel.SetActive(false);

        ExitToggle.isOn = false;
        SettingsToggle.isOn = false;
        ItemsToggle.isOn = false;
        AchievementsToggle.isOn = false;
        SavesToggle.isOn = false;

        State = IMLState.Opened;
    }

    /// <summary>
    /// Discards Hide's result, so each call still closes at most one item.
    /// </summary>
    public void HideOne()
    {
        Hide();
    }

    /// <summary>
    /// The first match wins: icon dialog, save popup, exit confirmation (also unchecking
    /// ExitToggle), book reader, achievement detail dialog, then settings, library, achievements
    /// and saves, each with its toggle. Returns true when something was closed.
    /// </summary>
    public override bool Hide()
    {
        if (IconDialog.Hide()) return true;

        if (LayersManager.Contains<PopupSaveLayer>())
        {
            LayersManager.Pop<PopupSaveLayer>();
            return true;
        }
        if (LayersManager.Contains<ExitConfirmLayer>())
        {
            LayersManager.Pop<ExitConfirmLayer>();
            ExitToggle.isOn = false;
            return true;
        }
        if (LayersManager.Contains<ReadBookLayer>())
        {
            LayersManager.Pop<ReadBookLayer>();
            return true;
        }
        if (_achievementsPanel.IconDialogue.activeInHierarchy)
        {
            _achievementsPanel.IconDialogue.SetActive(false);
            return true;
        }
        if (SettingsPanel.activeInHierarchy)
        {
            SettingsToggle.isOn = false;
            SettingsPanel.SetActive(false);
            return true;
        }
        if (ItemsPanel.activeInHierarchy)
        {
            ItemsToggle.isOn = false;
            ItemsPanel.SetActive(false);
            return true;
        }
        if (AchievementsPanel.activeInHierarchy)
        {
            AchievementsPanel.SetActive(false);
            AchievementsToggle.isOn = false;
            return true;
        }
        if (SavesPanel.activeInHierarchy)
        {
            SavesPanel.SetActive(false);
            SavesToggle.isOn = false;
            return true;
        }
        // Reached with nothing open: an Opened menu closes its header, and State is not changed
        // here.
        if (State == IMLState.Opened)
        {
            Header.Close();
            return true;
        }

        // Otherwise, for example when Closed, the header reopens if the top layer wants borders.
        // False is still returned, telling the caller nothing was closed.
        if(LayersManager.TopLayer.NeedBorders != BordersType.None)
        {
            Header.Open();
            State = IMLState.Opened;
        }

        return false;
    }

    /// <summary>
    /// The Enable methods set only interactable; they change neither isOn nor any panel.
    /// </summary>
    public void EnableExit(bool show)
    {
        ExitToggle.interactable = show;
    }

    public void EnableSettings(bool show)
    {
        SettingsToggle.interactable = show;
    }

    public void EnableItems(bool show)
    {
        ItemsToggle.interactable = show;
    }

    public void EnableAchievements(bool show)
    {
        AchievementsToggle.interactable = show;
    }

    public void EnableSaves(bool show)
    {
        SavesToggle.interactable = show;
    }

    /// <summary>
    /// Static, so shared by all instances and kept across scene loads. Entries remain until their
    /// Unity object is destroyed and pruned by ClearAllowers.
    /// </summary>
    private static List<IFungusInputAllower> _allowList = new List<IFungusInputAllower>();

    /// <summary>
    /// Prunes destroyed entries and then appends without a duplicate check, so adding the same
    /// object twice keeps two entries.
    /// </summary>
    public static void AddAllowObject(IFungusInputAllower obj)
    {
        ClearAllowers();
        _allowList.Add(obj);
    }

    /// <summary>
    /// True only when every live allower permits clicks, so an empty list allows them.
    /// IsSubmitAllowed below follows the same rule for submits.
    /// </summary>
    public static bool IsClickAllowed
    {
        get
        {
            ClearAllowers();
            foreach (var obj in _allowList)
            {
                if (!obj.IsClickAllowed)
                    return false;
            }
            return true;
        }
    }

    public static bool IsSubmitAllowed
    {
        get
        {
            ClearAllowers();
            foreach (var obj in _allowList)
            {
                if (!obj.IsSubmitAllowed)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Removes entries whose Unity object was destroyed, for which Unity's == null is true. An
    /// entry that is not a UnityEngine.Object also casts to null and is removed.
    /// </summary>
    private static void ClearAllowers()
    {
        var changes = new List<int>();
        for (int i = 0; i < _allowList.Count; ++i)
        {
            if ((_allowList[i] as UnityEngine.Object) == null)
            {
                // Stored indices are already shifted for earlier removals: nulls at 1 and 3 record
                // [1, 2], because once 1 is removed the old index 3 sits at 2. This only works if
                // the removal loop below runs in ascending order.
                changes.Add(i - changes.Count);
            }
        }

        foreach (var index in changes)
        {
            _allowList.RemoveAt(index);
        }
    }

    /// <summary>
    /// Application.Quit has no effect inside the Unity editor.
    /// </summary>
    public void OnExit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Deletes player prefs and the "prefs.pref" file prefs, then locks every achievement model's
    /// ID locally. ResetAllStats(true) resets Steam stats together with achievements, and
    /// StoreStats sends the reset.
    /// </summary>
    public void ClearAll()
    {
        PlayerPrefsStorage storage = new PlayerPrefsStorage();
        storage.DeleteAll();
        storage.Save();

        FilePrefsStorage prefstorage = new FilePrefsStorage();
        prefstorage.Load("prefs.pref");
        prefstorage.DeleteAll();

        AchievementsManager.Instance.Lock(AchievementsManager.Instance.GetModels(false).Select(a => a.ID).ToArray());
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Marks all four menu tutorials completed and re-checks, so every toggle becomes interactable.
    /// </summary>
    public void FinishTutorial()
    {
        TutorialManager.SetTutorCompleted("tut_menu_settings");
        TutorialManager.SetTutorCompleted("tut_menu_library");
        TutorialManager.SetTutorCompleted("tut_menu_achievements");
        TutorialManager.SetTutorCompleted("tut_menu_saves");
        CheckTutorials();
    }

    /// <summary>
    /// Unlocks ids ach_1 through ach_21 in order, passing null as the first argument each time.
    /// </summary>
    public void TestAchievements()
    {
        AchievementsManager.Instance.Unlock(null, "ach_1");
        AchievementsManager.Instance.Unlock(null, "ach_2");
        AchievementsManager.Instance.Unlock(null, "ach_3");
        AchievementsManager.Instance.Unlock(null, "ach_4");
        AchievementsManager.Instance.Unlock(null, "ach_5");
        AchievementsManager.Instance.Unlock(null, "ach_6");
        AchievementsManager.Instance.Unlock(null, "ach_7");
        AchievementsManager.Instance.Unlock(null, "ach_8");
        AchievementsManager.Instance.Unlock(null, "ach_9");
        AchievementsManager.Instance.Unlock(null, "ach_10");
        AchievementsManager.Instance.Unlock(null, "ach_11");
        AchievementsManager.Instance.Unlock(null, "ach_12");
        AchievementsManager.Instance.Unlock(null, "ach_13");
        AchievementsManager.Instance.Unlock(null, "ach_14");
        AchievementsManager.Instance.Unlock(null, "ach_15");
        AchievementsManager.Instance.Unlock(null, "ach_16");
        AchievementsManager.Instance.Unlock(null, "ach_17");
        AchievementsManager.Instance.Unlock(null, "ach_18");
        AchievementsManager.Instance.Unlock(null, "ach_19");
        AchievementsManager.Instance.Unlock(null, "ach_20");
        AchievementsManager.Instance.Unlock(null, "ach_21");
    }
}
