using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Result = YesNoDialogue.DialogueResult;

public class DialogueTests : SceneTest
{
    /// <summary>A yes/no dialogue as the game derives one.</summary>
    class AskDialogue : YesNoDialogue
    {
        public override void Open(string title, Action<Result> complete)
        {
            TxtTitle.text = title;
            _completeCallback = complete;
        }
    }

    static T Prefab<T>() where T : YesNoDialogue
    {
        var holder = new GameObject("Prefabs", typeof(RectTransform));
        holder.SetActive(false);
        var d = Kit.Add<T>(holder.transform);
        d.BtnYes = Kit.Add<Button>(d);
        d.BtnNo = Kit.Add<Button>(d);
        d.TxtTitle = Kit.Add<Text>(d);
        return d;
    }

    /// <summary>J18: dialogues stack, report and close; icon popups continue.</summary>
    [Fact]
    public void DialoguesStackReportAndIconPopupContinues()
    {
        var ask = Prefab<AskDialogue>();
        var manager = DialogueManager.Instance;
        Assert.Null(manager.Current);
        Assert.Same(ask, ask.Open());
        var first = (AskDialogue)manager.Current;
        Assert.NotSame(ask, first);
        Assert.True(first.gameObject.activeInHierarchy);
        Assert.Null(first.Open());
        var results = new List<Result>();
        first.Open("Quit?", results.Add);
        first.BtnYes.OnPointerClick(null);
        first.BtnNo.OnPointerClick(null);
        Assert.Equal(new[] { Result.Yes, Result.No }, results);
        Assert.Equal("Quit?", first.TxtTitle.text);
        ask.Open();
        var second = manager.Current;
        Assert.NotSame(first, second);
        manager.CloseTop();
        EngineLoop.Step();
        Assert.True((AskDialogue)second == null && first != null);
        Assert.Same(first, manager.Current);
        manager.CloseTop();
        EngineLoop.Step();
        Assert.True(first == null);
        Assert.Null(manager.Current);
        first.BtnYes.onClick.Invoke();
        Assert.Equal(2, results.Count);

        var icon = Kit.Add<IconDialogue>(null);
        icon.Title = Kit.Add<Text>(icon);
        icon.Description = Kit.Add<Text>(icon);
        icon.Icon = Kit.Add<Image>(icon);
        var sprite = Sprite.Create(null, default, default);
        icon.Open((Text title, Text text, Image image, ref Action done) => { title.text = "T"; text.text = "D"; image.sprite = sprite; });
        Assert.Equal("TD", icon.Title.text + icon.Description.text);
        Assert.Same(sprite, icon.Icon.sprite);
        Assert.Null(manager.Current);

        var panel = Kit.IconPanel(null);
        var continued = "";
        panel.ShowItem(sprite, "Book", () => continued += "item");
        Assert.True(panel.gameObject.activeSelf && panel.TitleItem.activeSelf && panel.DescriptionBig.activeSelf && !panel.DescriptionSmall.activeSelf);
        Assert.True(panel.DescriptionTextBig.text == "Book" && panel.Icon.sprite == sprite);
        panel.ShowAchievment(null, "Ach", () => continued += "ach");
        Assert.True(panel.TitleAchievment.activeSelf && panel.DescriptionSmall.activeSelf);
        Assert.False(panel.TitleItem.activeSelf || panel.DescriptionBig.activeSelf);
        Assert.True(panel.DescriptionTextSmall.text == "Ach" && continued == "");
        Assert.True(panel.Hide());
        Assert.False(panel.gameObject.activeSelf || panel.TitleAchievment.activeSelf);
        Assert.Equal("ach", continued);
        Assert.False(panel.Hide());
        Assert.Equal("ach", continued);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>J18: the base yes/no dialogue reports nothing.</summary>
    [Fact]
    public void PlainYesNoReportsNothing()
    {
        var plain = Prefab<YesNoDialogue>();
        plain.Open();
        var dlg = (YesNoDialogue)DialogueManager.Instance.Current;
        var called = false;
        dlg.Open("t", r => called = true);
        dlg.BtnYes.OnPointerClick(null);
        Assert.False(called);
        Assert.Equal("", dlg.TxtTitle.text);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
