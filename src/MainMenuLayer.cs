/*
 * Main menu layer. It shows continue or start buttons based on the last saved slot, DLC controls
 * for each episode refreshed every frame, and overlay panels for settings, achievements and saves
 * built from prefabs. New game, continue and test start a scene through LoadingLayer, while buy,
 * download and delete go to DLCManager, with confirmations through MessageLayer. With
 * ExecuteInEditMode, Update also runs in the editor to keep the scaler root sized, and play-only
 * work returns early.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MainMenuLayer : LayerBase
{
    /// <summary>
    /// Widgets for one episode; Number is the episode passed to DLCManager.
    /// </summary>
    [Serializable]
	public class EpisodeUiData
	{
		public int Number;
		public Button Download;
		public Slider ProgressBar;
		public Button Delete;
		public Button Buy;
        public GameObject Check;
        public GameObject Coming;

        /// <summary>
        /// Each status shows its own widget: Promised shows Coming, Released shows Buy, Bought
        /// shows Download, Downloading shows the progress bar, Installed shows Delete and Check,
        /// and Locked shows Check. Download and Delete also require DlcCanBeDownloaded.
        /// </summary>
        public void UpdateByState(DLCStatus state)
        {
            Coming.SetActive(state == DLCStatus.Promised);
            Buy.gameObject.SetActive(state == DLCStatus.Released);
            Download.gameObject.SetActive(DLCManager.DlcCanBeDownloaded && state == DLCStatus.Bought);
            ProgressBar.gameObject.SetActive(state == DLCStatus.Downloading);
            Delete.gameObject.SetActive(DLCManager.DlcCanBeDownloaded && state == DLCStatus.Installed);
            Check.gameObject.SetActive(state == DLCStatus.Locked || state == DLCStatus.Installed);
            if (state == DLCStatus.Downloading)
				ProgressBar.value = DLCManager.GetInstallProgress(Number);
		}
    }

	public RectTransform ScalerRoot;

    public Text Version;
    public Button ContinueButton;
    public Button StartButton;
    public Button RestartButton;
    public GameObject TestButton;
	public EpisodeUiData[] Episodes;
    public GameObject Overlay;
    public GameObject SettingsPanel;
    public GameObject AchievementsPanel;
    public GameObject SavesPanel;
    public AudioClip Menumusic;

    public RectTransform SettingsPrefab;
    public RectTransform AchievementsPrefab;
    public RectTransform SavesPrefab;

    private AchievementsPanel _achievementsPanel;

    public override VisibilityType Visibility
    {
        get { return VisibilityType.NeverHiding; }
    }

    public override BordersType NeedBorders
    {
        get { return BordersType.None; }
    }

    /// <summary>
    /// In play mode only, closes all panels, starts the menu music and shows the test button when
    /// the debug canvas is shown.
    /// </summary>
    private void OnEnable()
    {
        if (!Application.isPlaying)
            return;

        HideAll();
        AudioManager.PlayMusic(Menumusic,true,1f,2f);
        TestButton.SetActive(DebugCanvas.IsShow);
    }

	private void Update()
    {
        if (ScalerRoot != null) {
            Vector3[] corners = new Vector3[4];
            (transform as RectTransform).GetLocalCorners(corners);
            float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
            foreach (var corner in corners) {
                minX = Math.Min(minX, corner.x);
                maxX = Math.Max(maxX, corner.x);
                minY = Math.Min(minY, corner.y);
                maxY = Math.Max(maxY, corner.y);
            }
            Vector2 size = new Vector2(maxX - minX, maxY - minY);
            // The design height is 1152 units, so scale maps it onto the layer's height; a
            // 1080-high rect gives 0.9375.
            float scale = size.y / 1152;
            ScalerRoot.localScale = Vector3.one * scale;
            // Zero when the width in design units is at least 2048, negative otherwise. For
            // 1440x1080: 1440 / 0.9375 = 1536, addWidth = (1536 - 2048) / 2 = -256, so offsetMin.x
            // is 256 and offsetMax.x is -256.
            float addWidth = (size.x / scale - Math.Max(size.x / scale, 2048)) / 2;
            // The vertical offsets are ±576, half the design height.
            ScalerRoot.offsetMin = new Vector2(-addWidth, -576);
            ScalerRoot.offsetMax = new Vector2(addWidth, 576);
        }
        if (!Application.isPlaying) return;

		// An exception from any status lookup ends this frame's loop without propagating; episodes
		// already updated keep their state.
		try {
			foreach (var dlc in Episodes)
			{
				dlc.UpdateByState(DLCManager.GetStatus(dlc.Number));
			}
		}catch{}
	}

    protected override void OnInstantiate()
    {
        InstantiatePanel(SettingsPrefab, SettingsPanel.transform);
        InstantiatePanel(AchievementsPrefab, AchievementsPanel.transform);
        var savesPanel = InstantiatePanel(SavesPrefab, SavesPanel.transform);
        // Only the main menu's saves panel is switched to the simple background.
        savesPanel.GetComponent<SavesPanel>().SetSimpleBgr(true);

        _achievementsPanel = AchievementsPanel.GetComponentInChildren<AchievementsPanel>(true);

        // A null slot name means no save exists: Start is shown, Restart hidden and Continue
        // disabled. Otherwise Restart replaces Start.
        var lastSlotName = SaveLoadManager.GetLastSavedSlot();
        var isSaved = lastSlotName != null;
        StartButton.gameObject.SetActive(!isSaved);
        RestartButton.gameObject.SetActive(isSaved);
        ContinueButton.interactable = isSaved;

		try {
			foreach (var dlc in Episodes)
			{
				dlc.UpdateByState(DLCManager.GetStatus(dlc.Number));
			}
		}catch{}


        Version.text = "v. " + Application.version;
    }

    private RectTransform InstantiatePanel(RectTransform prefab, Transform subPanel)
    {
        var sub = Instantiate<RectTransform>(prefab);
        sub.SetParent(subPanel);
        sub.localScale = Vector3.one;
        sub.position = Vector3.zero;
        sub.anchoredPosition = Vector3.zero;
        sub.sizeDelta = Vector3.zero;
        return sub;
    }

	/// <summary>
	/// LoadingLayer pushes itself once the screen is black, so fetching it with GetLayer is enough
	/// here.
	/// </summary>
	public void OnTest()
    {
        GalveLia.VariablesManager.Clear();
        LayersManager.GetLayer<LoadingLayer>().Instantiate("Test01");
	}

	/// <summary>
	/// Loads the last slot when CanLoad allows it. Otherwise it shows an error keyed by the slot's
	/// episode, for example episode 2 gives "popup.load_error_dlc_2.message", with one OK button
	/// whose event is empty.
	/// </summary>
	public void OnContinue()
    {
		var slotName = SaveLoadManager.GetLastSavedSlot();
        if (SaveLoadManager.CanLoad(slotName))
        {
            SaveLoadManager.LoadFromSlot(slotName);
        }
        else
        {
            var episodeNum = SaveLoadManager.GetEpisodeNum(slotName);
            var message = LayersManager.Push<MessageLayer>();
            message.Initialize(OwlLocalization.GetLocalizedText("popup.load_error_dlc.header"), OwlLocalization.GetLocalizedText(string.Format("popup.load_error_dlc_{0}.message", episodeNum)), null, false, new[] { new Fungus.ShowMessage.ButtonSetting() {TextId = "popup.help.ok", Event = new UnityEvent()}}, null, true);
        }
    }

    /// <summary>
    /// Episode 1 must be Locked or Installed to start. Any other status shows a prompt whose yes
    /// button calls InstallDlc(1), and the method returns without starting.
    /// </summary>
    public void OnNewGame()
    {
        var status = DLCManager.GetStatus(1);
        if (status != DLCStatus.Locked && status != DLCStatus.Installed)
        {
            UnityEvent unityEvent = new UnityEvent();
            unityEvent.AddListener(() => { DLCManager.InstallDlc(1); });
            var message = LayersManager.Push<MessageLayer>();
            message.Initialize(OwlLocalization.GetLocalizedText("popup.no_dlc1.header"), OwlLocalization.GetLocalizedText("popup.no_dlc1.text"), null, false, new[] { new Fungus.ShowMessage.ButtonSetting() { TextId = "popup.save_load.yes", Event = unityEvent }, new Fungus.ShowMessage.ButtonSetting() { TextId = "popup.save_load.no", Event = new UnityEvent() } }, null, true);
            return;
        }
        GalveLia.VariablesManager.Clear();
        LayersManager.GetLayer<LoadingLayer>().Instantiate("Day01");
    }

    /// <summary>
    /// The Load, achievements and settings actions each show the overlay with their panel; HideAll
    /// or Hide closes them.
    /// </summary>
    public void OnLoad()
    {
        Overlay.SetActive(true);
        SavesPanel.SetActive(true);
    }

    public void OnAchievments()
    {
        Overlay.SetActive(true);
        AchievementsPanel.SetActive(true);
    }

    public void OnSettings()
    {
        Overlay.SetActive(true);
        SettingsPanel.SetActive(true);
    }

    public void HideAll()
    {
        Overlay.SetActive(false);
        SavesPanel.SetActive(false);
        AchievementsPanel.SetActive(false);
        SettingsPanel.SetActive(false);
    }

    public override void OnQuit()
    {
        var confirm = LayersManager.Push<ExitConfirmLayer>();
        confirm.Instantiate(true);
    }

    /// <summary>
    /// Opens a web page in the default browser.
    /// </summary>
    public void OnOwl()
    {
        Application.OpenURL("http://games.example/#news");
    }

    public void OnDownload(int episode)
    {
        DLCManager.InstallDlc(episode);
    }

    /// <summary>
    /// Deletion happens only after confirmation; the yes button uninstalls the episode captured by
    /// the lambda.
    /// </summary>
    public void OnClear(int episode)
    {
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(() => { DLCManager.UninstallDlc(episode); });
        var message = LayersManager.Push<MessageLayer>();
        message.Initialize(OwlLocalization.GetLocalizedText("popup.delete_dlc.header"), OwlLocalization.GetLocalizedText("popup.delete_dlc.text"), null, false, new[] { new Fungus.ShowMessage.ButtonSetting() { TextId = "popup.save_load.yes", Event = unityEvent }, new Fungus.ShowMessage.ButtonSetting() { TextId = "popup.save_load.no", Event = new UnityEvent() } }, null, true);
    }

    public void OnBuy(int episode)
    {
        DLCManager.BuyDlc(episode);
    }

    /// <summary>
    /// An open achievement detail dialog is closed on its own first. Otherwise the exit
    /// confirmation is popped and all panels and the overlay close. The result is true only if a
    /// panel or the overlay was open, so popping the exit confirmation alone returns false.
    /// </summary>
    public override bool Hide()
    {
        if (_achievementsPanel.IconDialogue.activeInHierarchy)
        {
            _achievementsPanel.IconDialogue.SetActive(false);
            return true;
        }

        if (LayersManager.Contains<ExitConfirmLayer>())
            LayersManager.Pop<ExitConfirmLayer>();

        var wasPanelOpen = false;
        if (SettingsPanel.activeInHierarchy)
            wasPanelOpen = true;
        if (AchievementsPanel.activeInHierarchy)
            wasPanelOpen = true;
        if (SavesPanel.activeInHierarchy)
            wasPanelOpen = true;
        if (Overlay.activeInHierarchy)
            wasPanelOpen = true;

        SettingsPanel.SetActive(false);
        AchievementsPanel.SetActive(false);
        SavesPanel.SetActive(false);
        Overlay.SetActive(false);

        return wasPanelOpen;
    }
}
