/*
 * Checks the main menu layer on a fresh install and with an existing save: which buttons and
 * chapter controls show, the panels and the Hide chain, the quit confirm, installing chapter 1
 * from a message button, and starting or continuing a game through scene loads.
 */
using System.Linq;
using GalveLia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : SceneTest
{
    static MainMenuLayer Menu()
    {
        DebugCanvas.IsShow = false;
        // Version 2.5 gives the label the test expects as v. 2.5, and the server path points DLC
        // downloads at the build path.
        Application.version = "2.5";
        AssetBundleManager.ServerPath = AssetBundleManager.BuldPath;
        Kit.Root();
        var menu = LayersManager.Push<MainMenuLayer>();
        EngineLoop.Step();
        return menu;
    }

    /// <summary>Menu state, panels, quit confirm, chapter 1 install, new game.</summary>
    [Fact]
    public void MainMenuButtonsWork()
    {
        var menu = Menu();
        // With the menu sized 1536 by 576, the scaler's offsetMax comes out as 0, 576.
        menu.ScalerRoot = Make<RectTransform>("Scaler", menu.transform);
        ((RectTransform)menu.transform).sizeDelta = new Vector2(1536, 576);
        EngineLoop.Step();
        Assert.Equal(new Vector2(0, 576), menu.ScalerRoot.offsetMax);
        Assert.False(!menu.StartButton.gameObject.activeSelf || menu.RestartButton.gameObject.activeSelf || menu.ContinueButton.interactable || menu.TestButton.activeSelf);
        Assert.Equal("v. 2.5", menu.Version.text);
        var ep = menu.Episodes;
        // Chapters 1, 3 and 4 start with Download, Buy and Coming shown.
        Assert.True(ep[0].Download.gameObject.activeSelf && ep[1].Buy.gameObject.activeSelf && ep[2].Coming.activeSelf);
        Assert.False(ep[0].Delete.gameObject.activeSelf || ep[1].Download.gameObject.activeSelf || ep[2].Buy.gameObject.activeSelf);

        menu.OnLoad();
        Assert.True(menu.Overlay.activeSelf && menu.SavesPanel.activeSelf);
        // The saves panel is filled with 40 slots.
        Assert.Equal(40, menu.SavesPanel.GetComponentsInChildren<SaveSlotData>().Length);
        Assert.True(menu.Hide() && !menu.Overlay.activeSelf && !menu.SavesPanel.activeSelf);
        // Hide returns false when nothing is open.
        Assert.False(menu.Hide());
        menu.OnAchievments();
        EngineLoop.Step();
        var panel = menu.AchievementsPanel.GetComponentInChildren<AchievementsPanel>();
        Assert.Equal(21, panel.GetComponentsInChildren<AchievementSlot>().Length);
        panel.GetComponentInChildren<AchievementSlot>().OnClick();
        // The first Hide closes a slot's icon dialogue, and the second closes the achievements
        // panel.
        Assert.True(menu.Hide() && menu.AchievementsPanel.activeSelf && !panel.IconDialogue.activeSelf);
        Assert.True(menu.Hide() && !menu.AchievementsPanel.activeSelf);
        menu.OnSettings();
        Assert.True(menu.SettingsPanel.activeSelf && menu.Overlay.activeSelf);
        menu.OnQuit();
        Assert.True(LayersManager.GetLayer<ExitConfirmLayer>().Overlay.activeSelf);
        Assert.True(menu.Hide());
        Assert.False(LayersManager.Contains<ExitConfirmLayer>() || menu.SettingsPanel.activeSelf);

        // Without chapter 1, New Game shows the missing-chapter message; its first button starts
        // the install, and once it is installed chapter 1 shows Delete and Check.
        menu.OnNewGame();
        var msg = (MessageLayer)LayersManager.TopLayer;
        Assert.Equal(OwlLocalization.GetLocalizedText("popup.no_dlc1.text"), msg.Message.text);
        msg.ButtonsRoot.GetComponentsInChildren<Button>()[0].onClick.Invoke();
        Assert.False(LayersManager.Contains<MessageLayer>());
        Assert.True(EngineLoop.RunUntil(() => ep[0].Delete.gameObject.activeSelf && ep[0].Check.activeSelf, 300));

        VariablesManager.Instance.SetValue("x", 5);
        // With chapter 1 installed, New Game loads Day01, removes the main menu and clears
        // variables, so x goes from 5 to 0.
        menu.OnNewGame();
        Assert.True(Kit.Loaded("Day01"));
        Assert.False(LayersManager.Contains<MainMenuLayer>());
        Assert.Equal(0f, VariablesManager.Instance.GetValue("x"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Restart/Continue load the last save; a missing chapter shows the message.</summary>
    [Fact]
    public void ContinueLoadsLastSaveOrExplains()
    {
        VariablesManager.Clear();
        VariablesManager.Instance.SetValue("x", 7);
        // A save made before the menu opens switches it to Restart and an interactable Continue.
        SaveLoadManager.SaveToSlot("M2", "old");
        var menu = Menu();
        Assert.True(menu.RestartButton.gameObject.activeSelf && menu.ContinueButton.interactable && !menu.StartButton.gameObject.activeSelf);
        VariablesManager.Clear();
        // Continue loads the save's scene, Start, and restores x to 7 after the variables were
        // cleared.
        menu.OnContinue();
        Assert.True(Kit.Loaded("Start"));
        Assert.Equal(7f, VariablesManager.Instance.GetValue("x"));

        EngineLoop.BuildScenes.Add("Day04");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Day04");
        EngineLoop.Step();
        SaveLoadManager.RegisterObjects();
        // Continue on a save made in Day04 keeps the scene and shows the chapter 3 load error,
        // since that chapter is not installed.
        SaveLoadManager.SaveToSlot("M3", "new");
        LayersManager.Push<MainMenuLayer>();
        menu.OnContinue();
        Assert.Equal("Day04", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(OwlLocalization.GetLocalizedText("popup.load_error_dlc_3.message"), ((MessageLayer)LayersManager.TopLayer).Message.text);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
