/*
 * Drives the in-game menu layer through its header slide, tutorial-gated toggles, panels, the Hide
 * chain and click blocking, on a layers root built by Kit. Menu() wires the toggle listeners and
 * settles the menu closed first. The tests then mix direct UI calls with timed loop runs and check
 * the menu State, the header's x position and the static IsClickAllowed and IsSubmitAllowed flags.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using State = IngameMenuLayer.IMLState;

public class IngameMenuTests : SceneTest
{
    static IngameMenuLayer Menu()
    {
        DebugCanvas.IsShow = false;
        Cursor.visible = false;
        Kit.Root();
        LayersManager.Push<DialogsLayer>();
        var menu = LayersManager.Push<IngameMenuLayer>();
        // Kit builds the header and toggles without listeners, so the menu's handlers are attached
        // here, before any click.
        menu.Header.OnCloseHandler.AddListener(menu.HideAll);
        menu.ExitToggle.onValueChanged.AddListener(menu.ShowExit);
        menu.SettingsToggle.onValueChanged.AddListener(menu.ShowSettings);
        menu.ItemsToggle.onValueChanged.AddListener(menu.ShowItems);
        menu.AchievementsToggle.onValueChanged.AddListener(menu.ShowAchievements);
        menu.SavesToggle.onValueChanged.AddListener(menu.ShowSaves);
        // Closing and then running 0.1 seconds settles the menu in State.Closed; the cursor is
        // hidden again afterwards, so every test starts with it hidden.
        menu.Header.Close();
        EngineLoop.Run(0.1f);
        Cursor.visible = false;
        return menu;
    }

    /// <summary>
    /// Kit places the closed header at x -1849, and the tests expect -1024 once the menu is fully
    /// open.
    /// </summary>
    static float X(Component c) { return ((RectTransform)c.transform).anchoredPosition.x; }

    /// <summary>Header slides, tutorial-gated toggles, panels, Back closes the topmost.</summary>
    [Fact]
    public void HeaderPanelsAndBackChain()
    {
        var menu = Menu();
        var header = menu.Header;
        Assert.Equal(State.Closed, menu.State);
        Assert.False(menu.CloseButton.enabled || menu.SettingsToggle.interactable || !IngameMenuLayer.IsClickAllowed);

        header.OnPointerClick(null);
        Assert.Equal(State.Opening, menu.State);
        Assert.False(IngameMenuLayer.IsClickAllowed || IngameMenuLayer.IsSubmitAllowed);
        EngineLoop.Run(0.5f);
        // Half a second in, the header is 350 to 475 units along its 825-unit path from -1849 to
        // -1024.
        Assert.InRange(X(header), -1849 + 350, -1849 + 475);
        EngineLoop.Run(0.6f);
        Assert.Equal(-1024, X(header));
        Assert.True(menu.State == State.Opened && Cursor.visible && menu.CloseButton.enabled && header.Overlay.enabled);
        Assert.Equal(0.5f, header.Overlay.color.a, 3);

        menu.SettingsToggle.OnPointerClick(null);
        Assert.False(menu.SettingsToggle.isOn);
        menu.FinishTutorial();
        Assert.True(menu.SavesToggle.interactable && TutorialManager.GetTutorCompleted("tut_menu_saves"));
        menu.ItemsToggle.OnPointerClick(null);
        Assert.Equal(State.Library, menu.State);
        menu.SettingsToggle.OnPointerClick(null);
        Assert.Equal(State.Settings, menu.State);
        menu.AchievementsToggle.OnPointerClick(null);
        var panel = menu.AchievementsPanel.GetComponentInChildren<AchievementsPanel>();
        panel.IconDialogue.SetActive(true);
        // The exit toggle pushes ExitConfirmLayer after one step, and the later pushes of
        // ReadBookLayer and DialogsLayer still leave the menu on top.
        menu.ExitToggle.OnPointerClick(null);
        Assert.Equal(State.ConfirmExit, menu.State);
        EngineLoop.Step();
        Assert.IsType<ExitConfirmLayer>(LayersManager.TopLayer);
        LayersManager.Push<ReadBookLayer>();
        LayersManager.Push<DialogsLayer>();
        EngineLoop.Step();
        Assert.Same(menu, LayersManager.TopLayer);

        var continued = 0;
        // Locking and then unlocking ach_3 shows the icon dialog with the achievement's localized
        // name; its continuation has run once by the time the first Hide closes the dialog.
        AchievementsManager.Instance.Lock(new[] { "ach_3" });
        AchievementsManager.Instance.Unlock(() => continued++, "ach_3");
        Assert.True(menu.IconDialog.gameObject.activeSelf && menu.IconDialog.TitleAchievment.activeSelf);
        Assert.Equal(OwlLocalization.GetLocalizedText("ach_3.name"), menu.IconDialog.DescriptionTextSmall.text);
        // Each Hide closes the topmost open thing and returns true: the icon dialog, the exit
        // confirm, the book layer and the panel's icon dialogue, then panel by panel back through
        // Library to Opened.
        Assert.True(menu.Hide());
        Assert.False(continued != 1 || menu.IconDialog.gameObject.activeSelf);
        Assert.True(menu.Hide());
        Assert.False(LayersManager.Contains<ExitConfirmLayer>() || menu.ExitToggle.isOn);
        Assert.True(menu.Hide() && !LayersManager.Contains<ReadBookLayer>());
        Assert.True(menu.Hide() && !panel.IconDialogue.activeSelf);
        Assert.True(menu.Hide() && menu.State == State.Library);
        Assert.True(menu.Hide() && menu.Hide());
        Assert.False(menu.SettingsPanel.activeSelf || menu.ItemsPanel.activeSelf || menu.AchievementsPanel.activeSelf);
        Assert.Equal(State.Opened, menu.State);
        menu.SavesToggle.OnPointerClick(null);
        Assert.Equal(State.Saves, menu.State);
        Assert.True(menu.Hide() && menu.State == State.Opened);
        // With nothing left open, Hide starts closing the menu; after 1.1 seconds the header is
        // back at -1849 and clicks are allowed.
        Assert.True(menu.Hide());
        EngineLoop.Run(1.1f);
        Assert.Equal(-1849, X(header));
        Assert.Equal(State.Closed, menu.State);
        Assert.False(Cursor.visible || header.Overlay.enabled || !IngameMenuLayer.IsClickAllowed);

        // On a closed menu Hide returns false and opens the menu instead.
        Assert.False(menu.Hide());
        Assert.Equal(State.Opened, menu.State);
        EngineLoop.Run(1.1f);
        Assert.Equal(-1024, X(header));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>TestAchievements, FinishTutorial and ClearAll.</summary>
    [Fact]
    public void TestAchievementsAndClearAll()
    {
        ModelsTests.ClearEvent(typeof(AchievementsManager), "AchievementReceived");
        var menu = Menu();
        // TestAchievements grants ach_1 to ach_21, and the icon dialog ends on the last one.
        menu.TestAchievements();
        var ids = Enumerable.Range(1, 21).Select(i => "ach_" + i).ToArray();
        Assert.All(ids, id => Assert.True(AchievementsManager.Instance.IsReceived(id)));
        Assert.Equal(OwlLocalization.GetLocalizedText("ach_21.name"), menu.IconDialog.DescriptionTextSmall.text);
        menu.FinishTutorial();
        GameSettings.LanguageManualSelected = true;
        // A saved prefs key lets the test check that ClearAll also wipes the prefs file.
        var prefs = new FilePrefsStorage();
        prefs.Load("prefs.pref");
        prefs.SetBool("item1", true);
        prefs.Save();
        Debug.Lines.Clear();

        menu.ClearAll();
        Assert.All(ids, id => Assert.False(AchievementsManager.Instance.IsReceived(id)));
        Assert.False(TutorialManager.GetTutorCompleted("tut_menu_settings") || GameSettings.LanguageManualSelected);
        prefs = new FilePrefsStorage();
        prefs.Load("prefs.pref");
        Assert.False(prefs.HasKey("item1"));
        Assert.Contains(Debug.Lines, l => l.Contains("reset all stats and achievements"));
        // After the reset the tutorials count as unfinished again, so CheckTutorials makes the
        // settings toggle non-interactable.
        menu.CheckTutorials();
        Assert.False(menu.SettingsToggle.interactable);
        LayersManager.DestroyLayer(menu);
        EngineLoop.Step();
        var continued = 0;
        // With the menu layer destroyed, Unlock still runs its continuation once.
        AchievementsManager.Instance.Unlock(() => continued++, "ach_1");
        Assert.Equal(1, continued);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Drags, clicks while sliding, click allowers.</summary>
    [Fact]
    public void DragsAndClickAllowers()
    {
        var menu = Menu();
        var header = menu.Header;
        var data = new PointerEventData(null) { position = new Vector2(header.transform.position.x + 10, 0) };
        // Moves the pointer only along x by each given amount, then ends the drag and steps once.
        void Drag(params float[] moves)
        {
            header.OnBeginDrag(data);
            foreach (var m in moves)
            {
                data.position += new Vector2(m, 0);
                header.OnDrag(data);
            }
            header.OnEndDrag(data);
            EngineLoop.Step();
        }
        // A drag of 299 units leaves the header 200 to 290 units out, and after release it slides
        // back to closed rather than open.
        Drag(300, -1, 0);
        Assert.InRange(X(header), -1849 + 200, -1849 + 290);
        EngineLoop.Run(0.4f);
        Assert.Equal(State.Closed, menu.State);
        Drag(200, 0);
        Assert.True(X(header) > -1849 + 200);
        // A click while the header is out after a drag opens the menu fully.
        header.OnPointerClick(null);
        EngineLoop.Run(1f);
        Assert.Equal(State.Opened, menu.State);
        // Two quick clicks on an open menu leave it closed after 1.1 seconds.
        header.OnPointerClick(null);
        header.OnPointerClick(null);
        EngineLoop.Run(1.1f);
        Assert.Equal(State.Closed, menu.State);

        // Pointer enter on the header blocks clicks but not submits, until pointer up.
        header.OnPointerEnter(null);
        Assert.False(IngameMenuLayer.IsClickAllowed);
        Assert.True(IngameMenuLayer.IsSubmitAllowed);
        header.OnPointerUp(null);
        Assert.True(IngameMenuLayer.IsClickAllowed);
        // A plain locker blocks clicks only between pointer enter and pointer up; one with
        // StaticButton set keeps blocking after pointer up until its object is deactivated.
        var locker = Kit.Add<FungusUIClickLocker>(null);
        var sticky = Kit.Add<FungusUIClickLocker>(null);
        sticky.StaticButton = true;
        locker.OnPointerEnter(null);
        Assert.False(IngameMenuLayer.IsClickAllowed);
        locker.OnPointerUp(null);
        sticky.OnPointerEnter(null);
        sticky.OnPointerUp(null);
        Assert.False(IngameMenuLayer.IsClickAllowed);
        sticky.gameObject.SetActive(false);
        Assert.True(IngameMenuLayer.IsClickAllowed);
        sticky.gameObject.SetActive(true);
        Object.Destroy(sticky.gameObject);
        // Opening the menu blocks clicks again, and only destroying the menu layer lets them
        // through.
        header.OnPointerClick(null);
        EngineLoop.Step();
        Assert.False(IngameMenuLayer.IsClickAllowed);
        LayersManager.DestroyLayer(menu);
        EngineLoop.Step();
        Assert.True(IngameMenuLayer.IsClickAllowed);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
