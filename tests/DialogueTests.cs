/*
 * Drives the dialogue manager and the icon panel by hand. Yes/no and icon dialogues are opened
 * from prefabs held under an inactive holder, then clicked, stacked and closed, and the panel is
 * switched between item and achievement modes. Closing is checked only after EngineLoop.Step,
 * because a destroyed Unity object compares equal to null only once its frame has ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Result = YesNoDialogue.DialogueResult;

public class DialogueTests : SceneTest
{
    /// <summary>The dialogue manager holding its yes/no and icon dialogue prefabs, as the scene holds them.</summary>
    static DialogueManager Manager()
    {
        var holder = new GameObject("Prefabs", typeof(RectTransform));
        // The inactive holder keeps the prefabs out of the running scene, yet the test still
        // expects the opened copy to be active.
        holder.SetActive(false);
        var manager = DialogueManager.Instance;
        var d = manager.DlgYesNo = Kit.Add<YesNoDialogue>(holder.transform);
        d.BtnYes = Kit.Add<Button>(d);
        d.BtnNo = Kit.Add<Button>(d);
        d.TxtTitle = Kit.Add<Text>(d);
        var icon = manager.DlgIconSmall = Kit.Add<IconDialogue>(holder.transform);
        icon.Title = Kit.Add<Text>(icon);
        icon.Description = Kit.Add<Text>(icon);
        icon.Icon = Kit.Add<Image>(icon);
        return manager;
    }

    /// <summary>Dialogues stack, report and close; icon popups continue.</summary>
    [Fact]
    public void DialoguesStackReportAndIconPopupContinues()
    {
        var manager = Manager();
        Assert.Null(manager.Current);
        var results = new List<Result>();
        // Open on the prefab returns a new copy, and that copy becomes the manager's current
        // dialogue. The overload below gives the copy a title and a result callback.
        var first = manager.DlgYesNo.Open();
        first.Open("Quit?", results.Add);
        Assert.Same(first, manager.Current);
        Assert.True(first != manager.DlgYesNo && first.gameObject.activeInHierarchy);
        // Calling Open() on an already opened copy yields null, not another dialogue.
        Assert.Null(first.Open());
        // Each click reports one result, in click order, and leaves the dialogue open.
        first.BtnYes.OnPointerClick(null);
        first.BtnNo.OnPointerClick(null);
        Assert.Equal(new[] { Result.Yes, Result.No }, results);
        Assert.Equal("Quit?", first.TxtTitle.text);
        var second = manager.DlgYesNo.Open();
        Assert.Same(second, manager.Current);
        // CloseTop closes only the newest dialogue, so the first one becomes current again.
        manager.CloseTop();
        EngineLoop.Step();
        Assert.True(second == null && first != null);
        Assert.Same(first, manager.Current);
        manager.CloseTop();
        EngineLoop.Step();
        Assert.True(first == null);
        Assert.Null(manager.Current);
        // Once the copy is destroyed, its Yes listener adds no third result.
        first.BtnYes.onClick.Invoke();
        Assert.Equal(2, results.Count);

        var sprite = Sprite.Create(null, default, default);
        var done = 0;
        var icon = manager.DlgIconSmall.Open();
        // The callback fills the three widgets. Through the ref parameter it also hands back an
        // action, which the dialogue runs once when it closes.
        icon.Open((Text title, Text text, Image image, ref Action complete) => { title.text = "T"; text.text = "D"; image.sprite = sprite; complete = () => done++; });
        Assert.Equal("TD", icon.Title.text + icon.Description.text);
        Assert.Same(sprite, icon.Icon.sprite);
        Assert.Same(icon, manager.Current);
        manager.CloseTop();
        EngineLoop.Step();
        Assert.True(icon == null && done == 1);
        // Current is already null right after CloseTop, before any step.
        manager.DlgIconSmall.Open();
        manager.CloseTop();
        Assert.Null(manager.Current);

        var panel = Kit.IconPanel(null);
        var continued = "";
        panel.ShowItem(sprite, "Book", () => continued += "item");
        Assert.True(panel.gameObject.activeSelf && panel.TitleItem.activeSelf && panel.DescriptionBig.activeSelf && !panel.DescriptionSmall.activeSelf);
        Assert.True(panel.DescriptionTextBig.text == "Book" && panel.Icon.sprite == sprite);
        // The achievement replaces the item mode and its pending action, so only the achievement's
        // action runs on Hide.
        panel.ShowAchievment(null, "Ach", () => continued += "ach");
        Assert.True(panel.TitleAchievment.activeSelf && panel.DescriptionSmall.activeSelf);
        Assert.False(panel.TitleItem.activeSelf || panel.DescriptionBig.activeSelf);
        Assert.True(panel.DescriptionTextSmall.text == "Ach" && continued == "");
        // Hide returns true and runs the action only while the panel is shown. A second call
        // returns false and runs nothing.
        Assert.True(panel.Hide());
        Assert.False(panel.gameObject.activeSelf || panel.TitleAchievment.activeSelf);
        Assert.Equal("ach", continued);
        Assert.False(panel.Hide());
        Assert.Equal("ach", continued);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
