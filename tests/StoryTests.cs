/*
 * Runs story blocks through their event handlers and checks the effect on shared variables, layers
 * and 2D interaction lists. Each test builds a bare flowchart object with On, fills its block with
 * commands, fires the event, and reads results back through VariablesManager. Expr makes the
 * command used most, a variable assignment, so every handler's effect shows as a number. Unset
 * variables are expected to read as 0, which shows both handlers that never ran and commands after
 * a block halted.
 */
using System;
using System.Reflection;
using Fungus;
using GalveLia;
using UnityEngine;
using Xunit;

public class StoryTests : SceneTest
{
    /// <summary>
    /// An empty subclass gives a mini-game object whose OnComplete, OnMistake and OnFailed come
    /// from MiniGameBase.
    /// </summary>
    class Game : MiniGameBase { }

    /// <summary>
    /// Writes a private instance field by reflection; a wrong field name makes GetField return null
    /// and the call throw.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static float Var(string name)
    {
        return VariablesManager.Instance.GetValue(name);
    }

    static SetVariableExpression Expr(string variable, string expression)
    {
        var command = new GameObject("Expr").AddComponent<SetVariableExpression>();
        command.variable = variable;
        command.expression = expression;
        return command;
    }

    /// <summary>A flowchart object whose handler T starts a block of the commands.</summary>
    static T On<T>(params Command[] commands) where T : Fungus.EventHandler
    {
        // Block and handler share one object; setting ParentBlock is what lets the handler's event
        // start this block.
        var go = new GameObject("Flowchart");
        var block = go.AddComponent<Block>();
        block.CommandList.AddRange(commands);
        var handler = go.AddComponent<T>();
        handler.ParentBlock = block;
        return handler;
    }

    /// <summary>A callback runs its block: the expression is stored, lists switch, the exit confirm is pushed and holds the block.</summary>
    [Fact]
    public void CallbackRunsStoryCommandsInTurn()
    {
        // The confirm layer and its overlay start inactive, so the assertions below show that
        // ShowConfirmExit pushed and activated them.
        var root = Make<LayersRoot>("Layers");
        var confirm = Make<ExitConfirmLayer>("Confirm", root.transform);
        confirm.Overlay = new GameObject("Overlay");
        confirm.Overlay.transform.SetParent(confirm.transform, false);
        confirm.Overlay.SetActive(false);
        confirm.gameObject.SetActive(false);
        root.Layers = new LayerBase[] { confirm };

        var clickable = new GameObject("Door").AddComponent<Clickable2D>();
        var draggable = new GameObject("Key").AddComponent<Draggable2D>();
        var clickList = new GameObject("Clicks").AddComponent<SetClickable2DList>();
        // The null entry in the list checks that the command skips it; the test ends expecting no
        // exceptions.
        Set(clickList, "targetClickable2D", new[] { clickable, null });
        Set(clickList, "activeState", new BooleanData { Value = false });
        var dragList = new GameObject("Drags").AddComponent<SetDraggable2DList>();
        Set(dragList, "targetDraggable2D", new[] { draggable });
        Set(dragList, "activeState", new BooleanData { Value = false });

        // With score 3 and bonus 2, the expression gives 3 * 2 + (2 > 1), where the comparison
        // counts as 1, so 6 + 1 = 7.
        VariablesManager.Instance.SetValue("score", 3);
        VariablesManager.Instance.SetValue("bonus", 2);
        var sender = new GameObject("Sender").AddComponent<CallbackSender>();
        var handler = On<CallbackReceived>(Expr("score", "score * 2 + (bonus > 1)"), clickList, dragList,
            new GameObject("Exit").AddComponent<ShowConfirmExit>(), Expr("after", "1"));
        handler.CallbackObjects = new[] { sender };

        sender.Callback();
        EngineLoop.Run(0.1f);
        Assert.Equal(7f, Var("score"));
        Assert.False(clickable.ClickEnabled);
        Assert.False(draggable.DragEnabled);
        var top = Assert.IsType<ExitConfirmLayer>(LayersManager.TopLayer);
        Assert.True(top.gameObject.activeSelf);
        Assert.True(top.Overlay.activeSelf);
        // The exit confirm holds the block in Executing, so the final command never runs and after
        // stays 0.
        Assert.Equal(0f, Var("after"));
        Assert.Equal(ExecutionState.Executing, handler.ParentBlock.State);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Callback, scene and mini-game handlers run their blocks only for their own source and event.</summary>
    [Fact]
    public void HandlersRunOnlyForTheirOwnSource()
    {
        var mine = new GameObject("Mine").AddComponent<CallbackSender>();
        var other = new GameObject("Other").AddComponent<CallbackSender>();
        // A handler with no CallbackObjects is expected never to run, so none stays 0.
        On<CallbackReceived>(Expr("callback", "callback + 1")).CallbackObjects = new[] { mine };
        On<CallbackReceived>(Expr("none", "1"));
        // A callback from a sender not in the handler's list leaves callback at 0.
        other.Callback();
        Assert.Equal(0f, Var("callback"));
        mine.Callback();
        Assert.Equal(1f, Var("callback"));
        Assert.Equal(0f, Var("none"));

        var a = new GameObject("A").AddComponent<Game>();
        var b = new GameObject("B").AddComponent<Game>();
        On<MiniGameComplete>(Expr("complete", "complete + 1")).CurrentMinigame = a;
        On<MiniGameMistake>(Expr("mistake", "mistake + 1")).CurrentMinigame = a;
        On<MiniGameFail>(Expr("fail", "fail + 1")).CurrentMinigame = b;
        // Only a.OnComplete matches a handler (complete bound to a); a.OnFailed, b.OnMistake and
        // b.OnComplete match no handler, giving 1, 0, 0.
        a.OnComplete();
        a.OnFailed();
        b.OnMistake();
        b.OnComplete();
        Assert.Equal(new[] { 1f, 0f, 0f }, new[] { Var("complete"), Var("mistake"), Var("fail") });
        // a.OnMistake matches the mistake handler and b.OnFailed the fail handler, bringing all
        // three to 1.
        a.OnMistake();
        b.OnFailed();
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { Var("complete"), Var("mistake"), Var("fail") });

        On<SceneLoaded>(Expr("loaded", "loaded + 1"));
        // Each test starts from a reset engine, so this finds only the one handler made above and
        // loaded reaches exactly 1.
        foreach (var script in UnityEngine.Object.FindObjectsOfType<SceneLoaded>())
            script.Invoke();
        Assert.Equal(1f, Var("loaded"));
    }

    /// <summary>An empty name is skipped yet the block goes on; the expression reads the variable it sets; a malformed one fails.</summary>
    [Fact]
    public void ExpressionRules()
    {
        // The empty name is skipped and the block goes on. x goes 0 to 1 to 2, each step reading
        // the value the last one set. y is (1 + 2) * 3 == 9 true and !(2 < 1) true, so 1. "2 * (3"
        // throws a FormatException, halting the block, so bad and z stay 0.
        On<SceneLoaded>(Expr("", "1 +"), Expr("x", "x + 1"), Expr("x", "x + 1"),
            Expr("y", "(1 + 2) * 3 == 9 && !(x < 1) || 0"), Expr("bad", "2 * (3"), Expr("z", "1")).Invoke();
        Assert.Equal(2f, Var("x"));
        Assert.Equal(1f, Var("y"));
        Assert.Equal(0f, Var("bad"));
        Assert.Equal(0f, Var("z"));
        Assert.IsType<FormatException>(Assert.Single(EngineLoop.Exceptions));
    }

    /// <summary>An overlay click reaches its part unless a hovered UI locker blocks it; a missed click blinks the arrows.</summary>
    [Fact]
    public void OverlayClickReachesPartOrBlinksArrows()
    {
        // At this size the screen centre is (1024, 576), where the clicks meant to reach the part
        // land.
        Screen.width = 2048; Screen.height = 1152;
        new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
        var overlay = new GameObject("Overlay").AddComponent<InteractiveOverlay>();
        var part = new GameObject("Part");
        part.transform.SetParent(overlay.transform, false);
        var arrow = new GameObject("Arrow").AddComponent<SpriteRenderer>();
        Set(overlay, "_colliders", new[] { new InteractiveOverlay.ColliderData { Collider = part.AddComponent<BoxCollider2D>(), SpriteArrow = arrow } });
        On<ObjectClicked>(Expr("clicked", "clicked + 1")).ClickableObject = part.AddComponent<InteractiveOverlayClickablePart>();
        var locker = Make<FungusUIClickLocker>();
        locker.StaticButton = true;
        EngineLoop.Step();

        // One frame with button 0 pressed at the given screen position.
        Action<float, float> click = (x, y) =>
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.ButtonsDown.Add(0);
            EngineLoop.Step();
        };
        // The click at (100, 100) misses the part, so the arrow blinks: 0.25 s later its alpha is
        // midway, and after a second miss and 0.25 s it is back at 0.
        click(100, 100);
        EngineLoop.Run(0.25f);
        Assert.InRange(arrow.color.a, 0.3f, 0.7f);
        click(100, 100);
        EngineLoop.Run(0.25f);
        Assert.Equal(0f, arrow.color.a);

        // While the pointer is over the locker, a click on the part does not count, yet the arrow
        // still blinks.
        locker.OnPointerEnter(null);
        click(1024, 576);
        EngineLoop.Run(0.25f);
        Assert.Equal(0f, Var("clicked"));
        Assert.True(arrow.color.a > 0.3f);
        // Pointer up alone leaves clicks blocked; disabling the locker releases the block, and
        // after re-enabling, pointer exit leaves it released.
        locker.OnPointerUp(null);
        Assert.False(IngameMenuLayer.IsClickAllowed);
        locker.gameObject.SetActive(false);
        Assert.True(IngameMenuLayer.IsClickAllowed);
        locker.gameObject.SetActive(true);
        locker.OnPointerExit(null);
        Assert.True(IngameMenuLayer.IsClickAllowed);

        // With nothing blocking, the click on the part runs its handler once, hides the overlay
        // and clears the arrow.
        click(1024, 576);
        Assert.Equal(1f, Var("clicked"));
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Equal(0f, arrow.color.a);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
