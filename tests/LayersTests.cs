/*
 * Kit builds the layers root that every UI test uses: a LayersRoot with a borders object and one
 * template per layer and panel under an inactive holder. It also has helpers for counting flows,
 * installing chapter 1 and waiting for a scene load. LayersTests checks the layer stack through
 * LayersManager: pushing and popping, which layers stay visible under which, the borders, one
 * instance per layer type, the buttons on several layers, and the LoadingLayer path that loads DLC
 * and build scenes.
 */
using System;
using System.Linq;
using Fungus;
using GalveLia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The layers root, with layer and panel templates under an inactive holder.</summary>
static class Kit
{
    public static T Add<T>(Component parent) where T : Component
    {
        return SceneTest.Make<T>(null, parent == null ? null : parent.transform);
    }

    /// <summary>
    /// Makes an empty RectTransform object and sets its active flag; it is used for slot holders,
    /// overlays and toggled panels.
    /// </summary>
    public static GameObject Go(Component parent, bool active = true)
    {
        var go = Add<RectTransform>(parent).gameObject;
        go.SetActive(active);
        return go;
    }

    public static LayersRoot Root()
    {
        var go = new GameObject("Layers", typeof(RectTransform));
        // The root stays inactive while it is built, so the LayersRoot's Awake and OnEnable run
        // only after Borders and Layers are set.
        go.SetActive(false);
        var root = go.AddComponent<LayersRoot>();
        root.Borders = Go(root);
        // Templates sit under this inactive holder, so no template is active in the scene by
        // itself.
        var p = Go(root, false).transform;

        var ach = Add<AchievementsPanel>(p);
        var scroll = Add<ScrollRect>(ach);
        scroll.viewport = Add<RectTransform>(scroll);
        scroll.content = Add<RectTransform>(scroll.viewport);
        scroll.verticalScrollbar = ach.Scroll = Add<Scrollbar>(ach);
        var slot = ach.SlotPrefab = Add<AchievementSlot>(p);
        slot.Title = Add<Text>(slot); slot.IconImage = Add<Image>(slot); slot.LockImage = Add<Image>(slot);
        ach.IconDialogue = Go(ach); ach.Icon = Add<Image>(ach); ach.Title = Add<Text>(ach); ach.Description = Add<Text>(ach);

        var saves = Add<SavesPanel>(p);
        var st = saves.transform;
        saves.AutoSlots = Go(st).transform;
        saves.ManualSlots = Go(st).transform;
        saves.ArcsSlots = Enumerable.Range(0, 5).Select(i => Go(st).transform).ToArray();
        saves.Bgr1 = Go(st); saves.Bgr2 = Go(st); saves.Bgr3 = Go(st); saves.RestartButton = Go(st);
        var save = saves.SlotPrefab = Add<SaveSlotData>(p);
        save.Icon = Add<Image>(save); save.Info = Add<Text>(save); save.Tip = Go(save); save.RewriteBtn = Go(save);
        // The settings panel template is a bare RectTransform shared by both menus.
        var settings = Add<RectTransform>(p);

        var dialogs = Add<DialogsLayer>(p);
        dialogs.SayDialogs = Go(dialogs).transform;
        var loading = Add<LoadingLayer>(p);
        loading.Progressbar = Add<Image>(loading);
        var msg = Add<MessageLayer>(p);
        msg.Header = Add<Text>(msg); msg.Message = Add<Text>(msg); msg.Icon = Add<Image>(msg);
        msg.Overlay = Go(msg); msg.ButtonsRoot = Go(msg).transform;
        // The button prefab carries a Text child for its label and is kept inactive as a template.
        Add<Text>(msg.ButtonPrefab = Add<Button>(msg));
        msg.ButtonPrefab.gameObject.SetActive(false);
        var exit = Add<ExitConfirmLayer>(p);
        exit.Overlay = Go(exit);
        var alt = Add<AlternativeEndingLayer>(p);
        alt.Description = Add<Text>(alt);
        var popup = Add<PopupSaveLayer>(p);
        popup.NameField = Add<InputField>(popup);
        var book = Add<ReadBookLayer>(p);
        book.Title = Add<Text>(book); book.Content = Add<Text>(book);

        var menu = Add<MainMenuLayer>(p);
        var ing = Add<IngameMenuLayer>(p);
        var m = menu.transform;
        menu.Version = Add<Text>(menu);
        menu.ContinueButton = Add<Button>(m); menu.StartButton = Add<Button>(m); menu.RestartButton = Add<Button>(m);
        menu.TestButton = Go(m);
        menu.Episodes = new[] { 1, 3, 4 }.Select(n => new MainMenuLayer.EpisodeUiData
        {
            Number = n, Download = Add<Button>(m), ProgressBar = Add<Slider>(m), Delete = Add<Button>(m),
            Buy = Add<Button>(m), Check = Go(m), Coming = Go(m)
        }).ToArray();
        menu.Overlay = Go(m); menu.SettingsPanel = Go(m); menu.AchievementsPanel = Go(m); menu.SavesPanel = Go(m);
        // The main and in-game menus share the same settings, achievements and saves templates.
        menu.SettingsPrefab = ing.SettingsPrefab = settings;
        menu.AchievementsPrefab = ing.AchievementsPrefab = (RectTransform)ach.transform;
        menu.SavesPrefab = ing.SavesPrefab = (RectTransform)st;

        var t = ing.transform;
        // The header starts at x -1849, the closed position that the in-game menu tests expect it
        // to return to.
        ing.Header = Add<HeaderPanel>(t);
        ((RectTransform)ing.Header.transform).anchoredPosition = new Vector2(-1849, 0);
        ing.Header.Overlay = Add<Image>(ing.Header);
        // Only these layers are listed as allowed above the in-game menu's header.
        ing.Header.AllowedTopLayers = new LayerBase[] { exit, popup, book, msg };
        ing.Header.OnCloseHandler = new UnityEvent();
        // A closed menu holds its panel containers closed.
        ing.SettingsPanel = Go(t, false); ing.ItemsPanel = Go(t, false); ing.AchievementsPanel = Go(t, false); ing.SavesPanel = Go(t, false);
        ing.DebugPanel = Go(t);
        ing.TutorialPlace = Add<RectTransform>(t);
        ing.IconDialog = IconPanel(t);
        ing.ExitToggle = Add<Toggle>(t); ing.SettingsToggle = Add<Toggle>(t); ing.ItemsToggle = Add<Toggle>(t);
        ing.AchievementsToggle = Add<Toggle>(t); ing.SavesToggle = Add<Toggle>(t);
        ing.CloseButton = Add<Button>(t);

        // Only layers listed here can be got or pushed; TitlesLayer is not listed, so StackRules
        // expects GetLayer to return null for it.
        root.Layers = new LayerBase[] { dialogs, loading, msg, exit, Add<GameOverLayer>(p), alt, Add<LanguageSelectLayer>(p),
            popup, book, menu, ing, Add<SkipLayer>(p) };
        go.SetActive(true);
        return root;
    }

    /// <summary>
    /// The icon dialog starts inactive, and the tests expect it to show when an achievement is
    /// unlocked.
    /// </summary>
    public static IconDialoguePanel IconPanel(Transform parent)
    {
        var d = Add<IconDialoguePanel>(parent);
        var t = d.transform;
        d.TitleAchievment = Go(t); d.TitleItem = Go(t); d.DescriptionBig = Go(t); d.DescriptionSmall = Go(t);
        d.DescriptionTextBig = Add<Text>(t); d.DescriptionTextSmall = Add<Text>(t); d.Icon = Add<Image>(t);
        d.gameObject.SetActive(false);
        return d;
    }

    /// <summary>A handler whose block adds 1 to the variable.</summary>
    public static T Flow<T>(string variable) where T : Fungus.EventHandler
    {
        // Each time the handler's event fires, the block stores variable + 1 into the variable, so
        // after one event on a cleared variable the tests read 1.
        var go = new GameObject("Flow");
        var block = go.AddComponent<Block>();
        var cmd = go.AddComponent<SetVariableExpression>();
        cmd.variable = variable;
        cmd.expression = variable + " + 1";
        block.CommandList.Add(cmd);
        var handler = go.AddComponent<T>();
        handler.ParentBlock = block;
        return handler;
    }

    public static void InstallChapter1()
    {
        // Chapter 1 is fetched from the build path, and the test fails if it is not installed
        // within the limit of 300.
        AssetBundleManager.ServerPath = AssetBundleManager.BuldPath;
        DLCManager.InstallDlc(1);
        Assert.True(EngineLoop.RunUntil(() => DLCManager.GetStatus(1) == DLCStatus.Installed, 300));
    }

    public static bool Loaded(string scene)
    {
        // Waiting first for the loading layer to appear stops a reload of the active scene from
        // passing at once: when MainScene loads again, the name already matches before the load
        // starts.
        return EngineLoop.RunUntil(() => LayersManager.Contains<LoadingLayer>(), 100)
            && EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == scene && !LayersManager.Contains<LoadingLayer>(), 600);
    }
}

public class LayersTests : SceneTest
{
    /// <summary>Stack, hiding, borders; loading DLC and build scenes.</summary>
    [Fact]
    public void LayersStackAndLoadingLayerLoadsScenes()
    {
        // Variables are cleared so the loaded counter starts from zero.
        VariablesManager.Clear();
        var root = Kit.Root();
        var say = Kit.Add<SayDialog>(null);
        // The active say dialog asks for borders, so pushing DialogsLayer shows them.
        say.NeedBorders = BordersType.Show;
        SayDialog.ActiveSayDialog = say;
        var dialogs = LayersManager.Push<DialogsLayer>();
        Assert.True(root.Borders.activeSelf);
        var over = LayersManager.Push<GameOverLayer>();
        Assert.True(dialogs.gameObject.activeSelf && root.Borders.activeSelf);
        // Top puts the language layer on top, which hides the borders; popping it makes
        // GameOverLayer the top again and hides the language layer.
        var lang = LayersManager.Top<LanguageSelectLayer>();
        Assert.False(root.Borders.activeSelf);
        LayersManager.Pop<LanguageSelectLayer>();
        Assert.True(over == LayersManager.TopLayer && !lang.gameObject.activeSelf);

        // Before chapter 1 is installed, Day01 cannot be loaded and LoadSceneAsync returns null.
        Assert.Null(SceneManager.LoadSceneAsync("Day01"));
        Kit.InstallChapter1();
        // Each build of Day01 or MainScene adds a SceneLoaded flow on loaded and a saveable Chest.
        Action build = () => { Kit.Flow<SceneLoaded>("loaded"); new GameObject("Chest").AddComponent<SaveableObject>(); };
        EngineLoop.SceneBuilders["Day01"] = build;
        EngineLoop.SceneBuilders["MainScene"] = build;
        // A SkipLayer is made first so the test can check that starting a load removes it.
        LayersManager.GetLayer<SkipLayer>();
        var loading = LayersManager.GetLayer<LoadingLayer>();
        loading.Instantiate("Day01");
        Assert.False(LayersManager.HaveLayer<SkipLayer>());
        Assert.True(EngineLoop.RunUntil(() => LayersManager.TopLayer == loading, 100));
        // While loading is on top, game over, the say dialog and the borders are hidden, but the
        // dialogs layer stays active.
        Assert.False(over.gameObject.activeSelf || say.gameObject.activeSelf || root.Borders.activeSelf || !dialogs.gameObject.activeSelf);
        Assert.True(Kit.Loaded("Day01"));
        Assert.True(dialogs == LayersManager.TopLayer && over.gameObject.activeSelf);
        Assert.Equal(1f, VariablesManager.Instance.GetValue("loaded"));
        Assert.NotNull(SaveLoadManager.GetObjectById("Chest"));
        var camera = FungusManager.Instance.CameraManager;
        Assert.True(EngineLoop.RunUntil(() => camera.FadeAlpha == 0f, 100));

        // Variables survive the scene change, so the second load's flow brings loaded to 2.
        loading.Instantiate("MainScene");
        Assert.True(Kit.Loaded("MainScene"));
        Assert.Equal(2f, VariablesManager.Instance.GetValue("loaded"));
        var applied = 0;
        // With a completion callback, the callback runs once and loaded stays at 2.
        loading.Instantiate("MainScene", () => applied++);
        Assert.True(Kit.Loaded("MainScene"));
        Assert.True(EngineLoop.RunUntil(() => camera.FadeAlpha == 0f, 100));
        Assert.Equal(1, applied);
        Assert.Equal(2f, VariablesManager.Instance.GetValue("loaded"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Game over, ending, exit, language and message buttons.</summary>
    [Fact]
    public void LayerButtonsAct()
    {
        VariablesManager.Clear();
        Kit.Root();
        // The flow counts MessageReceived events for the restart message into restarted.
        Kit.Flow<MessageReceived>("restarted").Message = "restart";
        var restarts = 0;
        var events = new ButtonEvents { FungusMessage = "restart", Event = new UnityEvent() };
        events.Event.AddListener(() => restarts++);
        var over = LayersManager.Push<GameOverLayer>();
        over.Initialize(events);
        // Game over blocks clicks and submits while shown. RestartButtonClick pops it, allows
        // clicks again and raises the event once, and the restart message reaches its flow one
        // step later.
        Assert.False(over.IsClickAllowed || over.IsSubmitAllowed);
        over.ExitButtonClick();
        var exit = LayersManager.GetLayer<ExitConfirmLayer>();
        Assert.True(exit == LayersManager.TopLayer && exit.Overlay.activeSelf);
        over.StopExit();
        Assert.False(LayersManager.Contains<ExitConfirmLayer>());
        over.RestartButtonClick();
        Assert.False(LayersManager.Contains<GameOverLayer>());
        Assert.True(over.IsClickAllowed && restarts == 1);
        EngineLoop.Step();
        Assert.Equal(1f, VariablesManager.Instance.GetValue("restarted"));

        var alt = LayersManager.Push<AlternativeEndingLayer>();
        alt.Description.text = "old";
        // An empty description keeps the text that is already there.
        alt.Initialize(null, "");
        Assert.Equal("old", alt.Description.text);
        alt.Initialize(null, "End");
        Assert.Equal("End", alt.Description.text);
        alt.RestartButtonClick();
        // Restart from the alternative ending leaves an empty stack.
        Assert.Null(LayersManager.TopLayer);

        Application.HasQuit = false;
        // Instantiate(false) shows the exit confirm without its overlay.
        LayersManager.Push<ExitConfirmLayer>().Instantiate(false);
        Assert.False(exit.Overlay.activeSelf);
        var ingame = LayersManager.GetLayer<IngameMenuLayer>();
        ingame.ExitToggle.isOn = true;
        // No pops the confirm, turns the in-game exit toggle off and does not quit; Yes quits.
        exit.NoButtonClick();
        Assert.False(LayersManager.Contains<ExitConfirmLayer>() || ingame.ExitToggle.isOn || Application.HasQuit);
        exit.YesButtonClick();
        Assert.True(Application.HasQuit);

        var went = 0;
        var lang = LayersManager.Push<LanguageSelectLayer>();
        lang.Initialize(() => went++);
        lang.OnSelectLang("en");
        Assert.True(OwlLocalization.ActiveLanguage == "en" && GameSettings.LanguageManualSelected && went == 1);

        var msg = LayersManager.Push<MessageLayer>();
        var closed = 0;
        var yes = new UnityEvent();
        // This listener checks that the message layer has already been popped when a button's
        // event runs.
        yes.AddListener(() => Assert.False(LayersManager.Contains<MessageLayer>()));
        Fungus.ShowMessage.ButtonSetting Setting(string id, UnityEvent e) => new Fungus.ShowMessage.ButtonSetting { TextId = id, Event = e };
        // The second Initialize replaces the first, so one button is left; after a step its header
        // and text are filled from localized keys.
        msg.Initialize("x", "y", null, false, new[] { Setting("popup.help.ok", new UnityEvent()), Setting("popup.save_load.no", new UnityEvent()) }, null, true);
        msg.Initialize("popup.no_dlc1.header", "popup.no_dlc1.text", Sprite.Create(null, default, default), true,
            new[] { Setting("popup.save_load.yes", yes) }, () => closed++, false);
        EngineLoop.Step();
        Assert.Equal("Chapter 1 is missing|Install chapter 1?", msg.Header.text + "|" + msg.Message.text);
        Assert.True(msg.Icon.gameObject.activeSelf && !msg.Overlay.activeSelf);
        var button = msg.ButtonsRoot.GetComponentsInChildren<Button>().Single();
        Assert.Equal("Yes", button.GetComponentInChildren<Text>().text);
        // Clicking the button runs the yes event and the close callback once.
        button.OnPointerClick(null);
        Assert.Equal(1, closed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Made once, no doubles, harmless pops, a second root goes.</summary>
    [Fact]
    public void StackRules()
    {
        var root = Kit.Root();
        // GetLayer makes a layer on first use and returns the same inactive instance later;
        // HaveLayer is false before that.
        Assert.False(LayersManager.HaveLayer<GameOverLayer>());
        Assert.Null(LayersManager.GetLayer<TitlesLayer>());
        var over = LayersManager.GetLayer<GameOverLayer>();
        Assert.True(over == LayersManager.GetLayer<GameOverLayer>() && !over.gameObject.activeSelf);
        var dialogs = LayersManager.Push<DialogsLayer>();
        LayersManager.Push<GameOverLayer>();
        LayersManager.Push<ExitConfirmLayer>();
        // Pushing GameOverLayer again adds no second entry, so one Pop removes it entirely and a
        // second Pop does nothing.
        LayersManager.Push<GameOverLayer>();
        LayersManager.Pop<GameOverLayer>();
        Assert.True(LayersManager.TopLayer is ExitConfirmLayer && !LayersManager.Contains<GameOverLayer>());
        LayersManager.Pop<GameOverLayer>();
        LayersManager.Push<GameOverLayer>();
        // LoadingLayer hides GameOverLayer under it but not the dialogs layer or the exit confirm;
        // popping it shows game over again.
        var loading = LayersManager.Push<LoadingLayer>();
        Assert.False(over.gameObject.activeSelf);
        Assert.True(dialogs.gameObject.activeSelf && LayersManager.GetLayer<ExitConfirmLayer>().gameObject.activeSelf);
        LayersManager.Pop(loading);
        Assert.True(over.gameObject.activeSelf);

        // A second root is destroyed within a step, and the first keeps its layers.
        var second = Kit.Root();
        EngineLoop.Step();
        Assert.True(second == null && root != null);
        Assert.Same(over, LayersManager.GetLayer<GameOverLayer>());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
