/*
 * Tests walk tutorial overlays through an in-game menu layer, stepping and timing frames with the
 * scene's engine loop. Phase builds an overlay template holding a target path relative to itself,
 * the menu state that ends it and its text ids. OpenMenu places the saves toggle at x 300 and the
 * close button at x -300, giving each an image so clicks at those points can hit them. Each test
 * then clicks by position and checks the texts, the menu states, the overlay fade and removal, and
 * how many times the continue callback ran.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using State = IngameMenuLayer.IMLState;

public class TutorialTests : MenuSceneTest
{
    /// <summary>
    /// The CanvasGroup is added because the tests read its alpha to see the overlay fade out; texts
    /// holds ids, and the displayed text is checked after instantiation.
    /// </summary>
    TutorialOverlay Phase(string name, string path, State next, params string[] texts)
    {
        var overlay = Make<TutorialOverlay>(name, Shelf);
        overlay.gameObject.AddComponent<CanvasGroup>();
        overlay.TutorialText = Make<Text>("Text", overlay.transform);
        overlay.UiTargetPath = path;
        overlay.NextPhaseState = next;
        overlay.TextsIds = texts;
        return overlay;
    }

    /// <summary>
    /// Uses EventSystem.current, so it only works after OpenMenu has created an EventSystem.
    /// </summary>
    static PointerEventData At(float x, float y)
    {
        return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
    }

    IngameMenuLayer OpenMenu()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        ((RectTransform)MenuTemplate.SavesToggle.transform).anchoredPosition = new Vector2(300, 0);
        // The image gives the toggle a graphic that a raycast at (300, 0) can hit.
        Make<Image>("Background", MenuTemplate.SavesToggle.transform);
        ((RectTransform)MenuTemplate.CloseButton.transform).anchoredPosition = new Vector2(-300, 0);
        MenuTemplate.CloseButton.gameObject.AddComponent<Image>();
        // The listeners go on the pushed instance, so the template itself stays unwired.
        var menu = LayersManager.Push<IngameMenuLayer>();
        menu.SavesToggle.onValueChanged.AddListener(menu.ShowSaves);
        menu.CloseButton.onClick.AddListener(menu.Header.Close);
        return menu;
    }

    /// <summary>Pages advance on click, the last click reaches the target, the next phase chains, the continue action runs once when the slid-open menu has closed; the arrows pulse and move, each with its own period.</summary>
    [Fact]
    public void TutorialPhasesLeadThroughTheMenu()
    {
        // The later phase is built first so that first.NextPhase can point to it.
        var second = Phase("CloseTutorial", "../../Close", State.Closed, "tut_menu_achievements");
        var first = Phase("SavesTutorial", "../../SavesToggle", State.Saves, "tut_menu_saves", "tut_menu_library");
        first.NextPhase = second;
        var tip = Make<TutorialTooltipController>("Tip", first.transform);
        tip.ArrowActive = Make<Image>("Active", tip.transform);
        tip.ArrowPassive = Make<Image>("Passive", tip.transform);
        tip.ArrowGlowPeriod = 2f;
        tip.ArrowMovePeriod = 4f;
        tip.IsVertical = true;
        tip.ArrowShiftSize = 60f;
        var menu = OpenMenu();
        menu.EnableSaves(true);
        var continued = 0;

        TutorialOverlay.InstantiateTutorial(first, () => continued++);
        var overlay = menu.TutorialPlace.GetChild(0).GetComponent<TutorialOverlay>();
        Assert.Equal("Здесь можно сохранить игру.", overlay.TutorialText.text);
        EngineLoop.Step();
        var arrow = overlay.GetComponentInChildren<TutorialTooltipController>();
        // With a glow period of 2, passive alpha is 1 at 1 s and 0 at 3 s, half a period later.
        // With a move period of 4 and a shift of 60, the active arrow sits at y 21.2 at both
        // times, which are symmetric around the cycle's midpoint.
        EngineLoop.Run(1f);
        Assert.Equal(1f, arrow.ArrowPassive.color.a, 2);
        Assert.Equal(21.2f, ((RectTransform)arrow.ArrowActive.transform).anchoredPosition.y, 1);
        EngineLoop.Run(2f);
        Assert.Equal(0f, arrow.ArrowPassive.color.a, 2);
        Assert.Equal(21.2f, ((RectTransform)arrow.ArrowActive.transform).anchoredPosition.y, 1);

        overlay.OnPointerClick(At(300, 0));
        Assert.Equal("Здесь ваша библиотека.", overlay.TutorialText.text);
        // A click at (0, 0) misses the target, so the state stays Closed and the last page remains
        // until the toggle at (300, 0) is hit.
        overlay.OnPointerClick(At(0, 0));
        EngineLoop.Step();
        Assert.Equal(State.Closed, menu.State);
        overlay.OnPointerClick(At(300, 0));
        Assert.Equal(State.Saves, menu.State);
        // Once the state is reached, the overlay fades out at once and is destroyed on the next
        // step, and the chained phase replaces it as the first child.
        Assert.Equal(0f, overlay.GetComponent<CanvasGroup>().alpha);
        EngineLoop.Step();
        Assert.True(overlay == null);
        var next = menu.TutorialPlace.GetChild(0).GetComponent<TutorialOverlay>();
        Assert.Equal("Здесь ваши достижения.", next.TutorialText.text);

        menu.Header.Open();
        EngineLoop.Run(1.1f);
        Assert.Equal(State.Opened, menu.State);
        next.OnPointerClick(At(-300, 0));
        Assert.Equal(0, continued);
        // The callback still reads 0 right after the click and reaches 1 only when the closing
        // menu has finished and the overlay is gone, within 120 frames.
        Assert.True(EngineLoop.RunUntil(() => next == null, 120));
        Assert.Equal(State.Closed, menu.State);
        Assert.Equal(1, continued);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Completion flags persist and open the toggles; the arrow forwards without a raycast; a path to nothing targets the overlay itself.</summary>
    [Fact]
    public void CompletionFlagsArrowAndUnknownPath()
    {
        Assert.False(TutorialManager.GetTutorCompleted("tut_menu_saves"));
        TutorialManager.SetTutorCompleted("tut_menu_saves");
        Assert.Equal(1, PlayerPrefs.GetInt("tut_menu_saves"));
        var menu = OpenMenu();
        // The stored flag makes only the saves toggle interactable.
        Assert.True(menu.SavesToggle.interactable && !menu.ItemsToggle.interactable);

        var lost = Phase("Lost", "Nowhere", State.Unknown, "tut_menu_saves");
        TutorialOverlay.InstantiateTutorial(lost, null);
        var overlay = menu.TutorialPlace.GetChild(0).GetComponent<TutorialOverlay>();
        // With no target found, an arrow click still fades the overlay, but with State.Unknown no
        // state change comes, so it is not destroyed.
        overlay.OnArrowClick();
        Assert.Equal(0f, overlay.GetComponent<CanvasGroup>().alpha);
        EngineLoop.Run(0.1f);
        Assert.True(overlay != null);

        var saves = Phase("Saves", "../../SavesToggle", State.Unknown, "tut_menu_saves");
        TutorialOverlay.InstantiateTutorial(saves, null);
        // Index 1 is used because the lost overlay is still child 0; the arrow click turns the
        // toggle on directly.
        menu.TutorialPlace.GetChild(1).GetComponent<TutorialOverlay>().OnArrowClick();
        Assert.True(menu.SavesToggle.isOn);
        Assert.Equal(State.Saves, menu.State);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
