/*
 * Runs save and load end to end with the in-game menu. MenuSceneTest builds a LayersRoot holding
 * the menu plus the loading, dialogs, save popup and message layers. The tests enter build scenes
 * made by builder delegates, register their saveable objects, save to slots through the saves
 * panel or SaveLoadManager, and load back. They check both the JSON file and the restored scene.
 * Loading replaces the scene, so references taken before a load are checked for destruction and
 * objects are found again afterwards.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Fungus;
using GalveLia;
using PNetJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The scene's LayersRoot with the in-game menu and the layers that saves, credits, the log and
/// tutorials reach; the layer objects wait on an inactive shelf as prefabs would.
/// </summary>
public abstract class MenuSceneTest : SceneTest, System.IDisposable
{
    /// <summary>
    /// The tests push and look up layers through this root; its Layers array is filled at the end
    /// of the constructor.
    /// </summary>
    protected readonly LayersRoot Root;
    /// <summary>
    /// Everything parented here is inactive through the shelf, and tests add further templates,
    /// such as the saves view, under it.
    /// </summary>
    protected readonly Transform Shelf;
    /// <summary>
    /// Kept so a test can change the menu's prefabs before pushing the menu, as OpenSaves does with
    /// SavesPrefab.
    /// </summary>
    protected readonly IngameMenuLayer MenuTemplate;

    protected MenuSceneTest()
    {
        Root = Make<LayersRoot>("Layers");
        Shelf = Make<RectTransform>("Shelf", Root.transform);
        Shelf.gameObject.SetActive(false);
        var menu = MenuTemplate = Make<IngameMenuLayer>("Menu", Shelf);
        menu.Header = Make<HeaderPanel>("Header", menu.transform);
        menu.Header.HeaderClosedPosition = 0f;
        menu.Header.Overlay = Make<Image>("Overlay", menu.Header.transform);
        menu.Header.OnCloseHandler = new UnityEvent();
        menu.Header.AllowedTopLayers = new LayerBase[0];
        // Each menu panel starts inactive. Showing one fills it from the matching prefab, as
        // OpenSaves finds the saves view inside SavesPanel.
        menu.SettingsPanel = Panel("Settings", menu.transform);
        menu.ItemsPanel = Panel("Items", menu.transform);
        menu.AchievementsPanel = Panel("Achievements", menu.transform);
        menu.SavesPanel = Panel("Saves", menu.transform);
        menu.DebugPanel = Panel("Debug", menu.transform);
        menu.SettingsPrefab = Make<RectTransform>("SettingsView", Shelf);
        menu.AchievementsPrefab = Make<RectTransform>("AchievementsView", Shelf);
        menu.SavesPrefab = Make<RectTransform>("SavesView", Shelf);
        menu.ExitToggle = Make<Toggle>("ExitToggle", menu.transform);
        menu.SettingsToggle = Make<Toggle>("SettingsToggle", menu.transform);
        menu.ItemsToggle = Make<Toggle>("ItemsToggle", menu.transform);
        menu.AchievementsToggle = Make<Toggle>("AchievementsToggle", menu.transform);
        menu.SavesToggle = Make<Toggle>("SavesToggle", menu.transform);
        menu.CloseButton = Make<Button>("Close", menu.transform);
        menu.TutorialPlace = Make<RectTransform>("Tutorials", menu.transform);

        var loading = Make<LoadingLayer>("Loading", Shelf);
        loading.Progressbar = Make<Image>("Bar", loading.transform);
        var dialogs = Make<DialogsLayer>("Dialogs", Shelf);
        dialogs.SayDialogs = Make<RectTransform>("SayDialogs", dialogs.transform);
        dialogs.DialogLogRoot = Make<RectTransform>("Log", dialogs.transform);
        dialogs.DialogLogPrefab = Make<Text>("Entry", Shelf);
        var popup = Make<PopupSaveLayer>("PopupSave", Shelf);
        popup.NameField = Make<InputField>("Name", popup.transform);
        var message = Make<MessageLayer>("Message", Shelf);
        message.Header = Make<Text>("Header", message.transform);
        message.Message = Make<Text>("Text", message.transform);
        message.Icon = Make<Image>("Icon", message.transform);
        message.Overlay = Panel("Overlay", message.transform);
        message.ButtonsRoot = Make<RectTransform>("Buttons", message.transform);
        message.ButtonPrefab = Make<Button>("Button", Shelf);
        // The button template carries a Label child, so the text of a message's buttons can be
        // read, as the episode test does.
        Make<Text>("Label", message.ButtonPrefab.transform);
        Root.Layers = new LayerBase[] { menu, loading, dialogs, popup, message };
    }

    /// <summary>The menus made here leave handlers on static events; they go with the test.</summary>
    public new void Dispose()
    {
        // The fields are cleared by name through reflection before the base disposal, so the names
        // must match the event fields.
        typeof(AchievementsManager).GetField("AchievementReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(ItemsManager).GetField("ItemAdded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        base.Dispose();
    }

    protected static GameObject Panel(string name, Transform parent)
    {
        var go = Make<RectTransform>(name, parent).gameObject;
        go.SetActive(false);
        return go;
    }

    protected static T Find<T>(string name) where T : Component
    {
        // Single throws unless exactly one found object has the name, so the duplicate coins are
        // filtered by hand in SameNamesAndMissingObjects.
        return Object.FindObjectsOfType<T>().Single(c => c.name == name);
    }

    protected static PointerEventData Click()
    {
        // An empty pointer event is all the slots' OnPointerClick receives here.
        return new PointerEventData(EventSystem.current);
    }
}

public class SaveLoadTests : MenuSceneTest
{
    /// <summary>The saves panel the menu makes from its prefab, with a slot template.</summary>
    SavesPanel OpenSaves()
    {
        // The saves view is built on the shelf and made the menu's SavesPrefab before the menu is
        // pushed. The component returned is the one found under the pushed menu's SavesPanel after
        // ShowSaves(true).
        var saves = Make<SavesPanel>("SavesView", Shelf);
        saves.AutoSlots = Make<RectTransform>("Auto", saves.transform);
        saves.ManualSlots = Make<RectTransform>("Manual", saves.transform);
        // ArcsSlots[1] holds the slots whose ids start with E2_, as the E2_4 check shows.
        saves.ArcsSlots = Enumerable.Range(1, 5).Select(i => (Transform)Make<RectTransform>("Arc" + i, saves.transform)).ToArray();
        var slot = saves.SlotPrefab = Make<SaveSlotData>("Slot", Shelf);
        slot.Icon = Make<Image>("Icon", slot.transform);
        slot.Info = Make<Text>("Info", slot.transform);
        slot.Tip = Make<RectTransform>("Tip", slot.transform).gameObject;
        slot.RewriteBtn = Make<RectTransform>("Rewrite", slot.transform).gameObject;
        MenuTemplate.SavesPrefab = (RectTransform)saves.transform;
        var menu = LayersManager.Push<IngameMenuLayer>();
        menu.ShowSaves(true);
        return menu.SavesPanel.GetComponentInChildren<SavesPanel>();
    }

    static SaveSlotData Slot(Transform parent, int index)
    {
        // Slots are read by child index: index 2 under ManualSlots is M3, and index 3 under
        // ArcsSlots[1] is E2_4.
        return parent.GetChild(index).GetComponent<SaveSlotData>();
    }

    static T Put<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // An Animator is added before AnimatorSaveableState, so the state component finds one on
        // its object.
        if (typeof(T) == typeof(AnimatorSaveableState))
            go.AddComponent<Animator>();
        return go.AddComponent<T>();
    }

    static void ForceId(SaveableObject obj, string id)
    {
        // Setting the private forced-id fields makes the object save under the given id. This is
        // why hall_view appears in the file beside path ids such as Stage/Owl.
        typeof(SaveableObject).GetField("_useForcedId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, true);
        typeof(SaveableObject).GetField("_forcedId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, id);
    }

    /// <summary>Day05: saveable objects of every state kind, a view with a forced id, a flowchart waiting for SlotLoaded.</summary>
    static void BuildHall(int coins)
    {
        // Object ids are hierarchy paths, so everything under Stage saves as Stage/Name, while
        // Camera and View sit at the root.
        var stage = new GameObject("Stage").transform;
        Put<TransformSaveableState>("Owl", stage);
        Put<ColorSaveableState>("Lamp", stage);
        var anim = Put<AnimatorSaveableState>("Door", stage).GetComponent<Animator>();
        // The door gets two clips and one parameter of each saved kind: bool, float and int. It
        // starts in Idle, so the later Swing is a change that the load must restore.
        anim.runtimeAnimatorController.animationClips = new[] { new AnimationClip { name = "Idle" }, new AnimationClip { name = "Swing" } };
        anim.Parameters.Add(new AnimatorControllerParameter { name = "Open", type = AnimatorControllerParameterType.Bool });
        anim.Parameters.Add(new AnimatorControllerParameter { name = "Speed", type = AnimatorControllerParameterType.Float });
        anim.Parameters.Add(new AnimatorControllerParameter { name = "Count", type = AnimatorControllerParameterType.Int });
        anim.Play("Idle");
        Put<SaveableObject>("Hint", stage);
        var overlay = Put<InteractiveOverlay>("Overlay", stage);
        // The overlay's private collider list is set to an empty array.
        typeof(InteractiveOverlay).GetField("_colliders", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(overlay, new InteractiveOverlay.ColliderData[0]);
        // Extra coins all share the path Stage/Coin, which SameNamesAndMissingObjects uses to test
        // numbering.
        for (var i = 0; i < coins; i++)
            Put<TransformSaveableState>("Coin", stage);
        Put<CameraSaveableState>("Camera");
        var view = Put<View>("View");
        ForceId(view.gameObject.AddComponent<SaveableObject>(), "hall_view");
        view.ViewSize = 3f;
        // The block sets resumed to gold + 1 when it receives SlotLoaded. After a load, resumed
        // therefore shows the restored gold: 7 + 1 = 8.
        var block = Put<Block>("Flow");
        var set = block.gameObject.AddComponent<SetVariableExpression>();
        set.variable = "resumed";
        set.expression = "gold + 1";
        block.CommandList.Add(set);
        var handler = block.gameObject.AddComponent<MessageReceived>();
        handler.Message = "SlotLoaded";
        handler.ParentBlock = block;
    }

    /// <summary>Enters a scene of the build and registers its objects, as LoadingLayer does.</summary>
    static void Enter(string scene, System.Action build = null)
    {
        // The builder is stored under the scene name, so each load of that scene rebuilds it.
        // Replacing the builder later changes what a load finds.
        if (build != null)
            EngineLoop.SceneBuilders[scene] = build;
        EngineLoop.BuildScenes.Add(scene);
        SceneManager.LoadScene(scene);
        EngineLoop.Step();
        // Objects are registered after the scene is built and one step has run. GetObjectById
        // works only on registered objects.
        SaveLoadManager.RegisterObjects();
    }

    /// <summary>A manual slot asks a name and saves scene, variables and states as they are; its click loads them back.</summary>
    [Fact]
    public void ManualSlotSavesAndLoadRestoresScene()
    {
        Enter("Day05", () => BuildHall(0));
        // Clears variables left by earlier tests, so the save holds only gold.
        VariablesManager.Clear();
        VariablesManager.Instance.SetValue("gold", 7);
        Find<TransformSaveableState>("Owl").transform.localPosition = new Vector3(1, 2, 3);
        Find<SpriteRenderer>("Lamp").color = new Color(1, 0, 0, 0.5f);
        var door = Find<Animator>("Door");
        door.Play("Swing");
        door.SetBool("Open", true);
        door.SetFloat("Speed", 0.5f);
        door.SetInteger("Count", 3);
        // Hint is saved while inactive and the overlay while active, so both active flags must
        // come back after the load.
        Find<SaveableObject>("Hint").gameObject.SetActive(false);
        var overlay = SaveLoadManager.GetObjectById("Stage/Overlay").gameObject;
        overlay.SetActive(true);
        var cameras = FungusManager.Instance.CameraManager;
        // A zero-time fade makes View the camera's current view. The load must restore that view
        // along with the orthographic size of 3 set in BuildHall.
        cameras.FadeToView(Find<Camera>("Camera"), Find<View>("View"), 0f);

        var panel = OpenSaves();
        // An empty manual slot shows its tip. Clicking it opens the name popup, and
        // SaveButtonClick saves under the typed name and closes the popup.
        var slot = Slot(panel.ManualSlots, 2);
        Assert.Equal("M3", slot.Id);
        Assert.True(slot.Tip.activeSelf);
        slot.OnPointerClick(Click());
        var popup = Assert.IsType<PopupSaveLayer>(LayersManager.TopLayer);
        popup.NameField.text = "Hall";
        popup.SaveButtonClick();
        Assert.False(LayersManager.Contains<PopupSaveLayer>());
        Assert.True(overlay.activeSelf);
        var file = JSONValue.Parse(File.ReadAllText(SaveLoadManager.GetFilePath("M3")));
        Assert.True((bool)file["objects"]["Stage/Overlay"]["active"]);
        Assert.Equal("Day05", (string)file["scene"]);
        Assert.Equal(7f, (float)file["variables"]["gold"]);
        // Ordinal order puts the lowercase hall_view after every path that starts with a capital.
        Assert.Equal(new[] { "Camera", "Stage/Door", "Stage/Hint", "Stage/Lamp", "Stage/Overlay", "Stage/Owl", "hall_view" },
            file["objects"].Obj.Select(p => p.Key).OrderBy(k => k, System.StringComparer.Ordinal));
        Assert.Equal("M3", SaveLoadManager.GetLastSavedSlot());

        // The variables and Owl are changed after saving so the load has something to put back.
        // extra is not in the save, so it must read 0 afterwards.
        VariablesManager.Instance.SetValue("gold", 1);
        VariablesManager.Instance.SetValue("extra", 1);
        var owl = Find<TransformSaveableState>("Owl");
        owl.transform.localPosition = Vector3.zero;
        var menu = LayersManager.GetLayer<IngameMenuLayer>();
        // Hiding and showing the saves again refreshes the slot. It now exists, offers rewrite and
        // hides its tip, and its info starts with the saved name and a newline.
        menu.ShowSaves(false);
        menu.ShowSaves(true);
        Assert.True(slot.Exists && slot.RewriteBtn.activeSelf && !slot.Tip.activeSelf);
        Assert.StartsWith("Hall\n", slot.Info.text);

        slot.OnPointerClick(Click());
        // Clicking a filled slot loads it. The wait ends once the old Owl is destroyed, the
        // dialogs layer is on top and the camera fade has cleared, all within the RunUntil limit
        // of 2000.
        Assert.True(EngineLoop.RunUntil(() => owl == null && LayersManager.TopLayer is DialogsLayer && cameras.FadeAlpha == 0f, 2000));
        Assert.Equal(new Vector3(1, 2, 3), Find<TransformSaveableState>("Owl").transform.localPosition);
        Assert.Equal(new Color(1, 0, 0, 0.5f), Find<SpriteRenderer>("Lamp").color);
        door = Find<Animator>("Door");
        Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Swing") && door.GetBool("Open"));
        Assert.Equal(0.5f, door.GetFloat("Speed"));
        Assert.Equal(3, door.GetInteger("Count"));
        Assert.False(SaveLoadManager.GetObjectById("Stage/Hint").gameObject.activeSelf);
        Assert.True(SaveLoadManager.GetObjectById("Stage/Overlay").gameObject.activeSelf);
        Assert.Same(Find<View>("View"), cameras.GetView());
        Assert.Equal(3f, Find<Camera>("Camera").orthographicSize);
        Assert.Equal(7f, VariablesManager.Instance.GetValue("gold"));
        Assert.Equal(0f, VariablesManager.Instance.GetValue("extra"));
        Assert.Equal(8f, VariablesManager.Instance.GetValue("resumed"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Slots filed by type, saving gated by type and lock, a slot of an unavailable episode shows the message.</summary>
    [Fact]
    public void SlotRulesAndUnavailableEpisode()
    {
        // Day03 is entered without a builder, and nothing has been saved yet.
        Enter("Day03");
        var panel = OpenSaves();
        Assert.Null(SaveLoadManager.GetLastSavedSlot());
        // Expected slot counts: 4 auto, 16 manual and 4 in each of the five arc containers.
        Assert.Equal(new[] { 4, 16, 4, 4, 4, 4, 4 }, new[] { panel.AutoSlots, panel.ManualSlots }.Concat(panel.ArcsSlots).Select(t => t.childCount));
        var auto = Slot(panel.AutoSlots, 0);
        var arc = Slot(panel.ArcsSlots[1], 3);
        Assert.Equal("E2_4", arc.Id);
        Assert.Equal("Глава 2", arc.Info.text);
        Assert.True(arc.Info.gameObject.activeSelf && !arc.Tip.activeSelf && !auto.Tip.activeSelf);
        // Clicking the empty auto and arc slots opens nothing, so the menu stays on top.
        auto.OnPointerClick(Click());
        arc.OnPointerClick(Click());
        Assert.IsType<IngameMenuLayer>(LayersManager.TopLayer);

        // After LockSaving, the manual slot hides its tip and a click on it opens no popup.
        panel.LockSaving();
        var manual = Slot(panel.ManualSlots, 0);
        Assert.False(manual.Tip.activeSelf);
        manual.OnPointerClick(Click());
        Assert.IsType<IngameMenuLayer>(LayersManager.TopLayer);

        // A save made in Day03 records episode 2. Clicking it brings up a message layer instead of
        // loading. The message's single button closes it, leaving the menu on top and Day03 still
        // loaded.
        SaveLoadManager.SaveToSlot("A1", "auto");
        auto.UpdateInfo();
        Assert.Equal(2, SaveLoadManager.GetEpisodeNum("A1"));
        auto.OnPointerClick(Click());
        var message = Assert.IsType<MessageLayer>(LayersManager.TopLayer);
        Assert.Equal("Чтобы загрузить это сохранение, установите главу 2.", message.Message.text);
        var ok = message.ButtonsRoot.GetComponentInChildren<Button>();
        Assert.Equal("Хорошо", ok.GetComponentInChildren<Text>().text);
        ok.onClick.Invoke();
        Assert.IsType<IngameMenuLayer>(LayersManager.TopLayer);
        Assert.Equal("Day03", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Same paths get "#2", a saved object missing from the loaded scene is skipped, no view saves "none".</summary>
    [Fact]
    public void SameNamesAndMissingObjects()
    {
        // Two coins share the path Stage/Coin: the plain id maps to the first coin and the other
        // gets Stage/Coin#2.
        Enter("Day05", () => BuildHall(2));
        Find<Camera>("Camera").orthographicSize = 2f;
        var coins = Object.FindObjectsOfType<TransformSaveableState>().Where(c => c.name == "Coin").ToArray();
        coins[0].transform.localScale = new Vector3(2, 2, 2);
        coins[1].transform.localScale = new Vector3(4, 4, 4);
        var first = coins[0].GetComponent<SaveableObject>();
        // Saving twice in a row makes M2 the last saved slot.
        SaveLoadManager.SaveToSlot("M1", "coins");
        SaveLoadManager.SaveToSlot("M2", "later");
        Assert.Equal("M2", SaveLoadManager.GetLastSavedSlot());
        Assert.Same(first, SaveLoadManager.GetObjectById("Stage/Coin"));
        Assert.NotNull(SaveLoadManager.GetObjectById("Stage/Coin#2"));
        var file = JSONValue.Parse(File.ReadAllText(SaveLoadManager.GetFilePath("M1")));
        // No FadeToView was made here, so the camera saves its view as none. Hint has only a
        // SaveableObject, and it saves its active flag as a bare true.
        Assert.Equal("none", (string)file["objects"]["Camera"]["view"]);
        Assert.True((bool)file["objects"]["Stage/Hint"]);

        // The scene is rebuilt with a single coin before M1 is loaded. The saved Stage/Coin#2 then
        // has no object and must be skipped without error, while Stage/Coin gets its scale of 2
        // back and the camera its size of 2.
        EngineLoop.SceneBuilders["Day05"] = () => BuildHall(1);
        var old = first;
        SaveLoadManager.LoadFromSlot("M1");
        Assert.True(EngineLoop.RunUntil(() => old == null && LayersManager.TopLayer is DialogsLayer, 2000));
        Assert.Equal(new Vector3(2, 2, 2), Find<TransformSaveableState>("Coin").transform.localScale);
        Assert.Equal(2f, Find<Camera>("Camera").orthographicSize);
        Assert.Null(SaveLoadManager.GetObjectById("Stage/Coin#2"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
