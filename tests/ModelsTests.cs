/*
 * Tests the item and achievement managers with their UI. This covers events and continuations on
 * adding, removing, unlocking and locking, and persistence across an engine reset. It also covers
 * the scroll panels that draw one slot per model from an inactive template, and the natural-order
 * comparer that sorts model ids. The managers are singletons with static events, so each test
 * clears the event fields it uses before subscribing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ModelsTests : SceneTest
{
    /// <summary>
    /// Sets the static non-public field behind an event to null, dropping handlers that earlier
    /// tests or menus added. The name given must be the event's own field name.
    /// </summary>
    internal static void ClearEvent(Type type, string name)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    static GameObject Go(string name, Transform parent, bool active = true)
    {
        var go = Make<RectTransform>(name, parent).gameObject;
        go.SetActive(active);
        return go;
    }

    /// <summary>A slot template with its title, icon and lock images.</summary>
    static T Slot<T>(Transform parent, Action<T, Text, Image, Image> set) where T : Component
    {
        // The caller's delegate assigns the new title, icon and lock children to the slot
        // component's fields, so one helper serves any slot type.
        var slot = Make<T>("Slot", parent);
        set(slot, Make<Text>("Title", slot.transform), Make<Image>("Icon", slot.transform), Make<Image>("Lock", slot.transform));
        return slot;
    }

    /// <summary>A panel (inactive until set up) with its scroll rect, content and scrollbar.</summary>
    static T Panel<T>(Transform parent, out RectTransform content) where T : ScrollRectPanel
    {
        // The panel object starts inactive, so its ScrollRectPanel is added and given a slot
        // template before the test first activates it.
        var go = Go(typeof(T).Name, parent, false);
        var scroll = go.AddComponent<ScrollRect>();
        content = scroll.content = Make<RectTransform>("Content", go.transform);
        scroll.verticalScrollbar = Make<Scrollbar>("Bar", go.transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Only active children count, which leaves out the inactive slot template that stays under the
    /// content. Each slot's first Text is its title.
    /// </summary>
    static string[] Titles(Transform content)
    {
        return content.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponentInChildren<Text>().text).ToArray();
    }

    static LayersRoot Root(params LayerBase[] layers)
    {
        var root = Make<LayersRoot>("LayersRoot");
        root.Layers = layers;
        return root;
    }

    /// <summary>Owned flags persist, ItemAdded fires (not silent), the panel draws owned items, a click opens the book.</summary>
    [Fact]
    public void ItemsPersistDrawAndSlotOpensBook()
    {
        OwlLocalization.SetActiveLanguage("en");
        ClearEvent(typeof(ItemsManager), "ItemAdded");
        var added = new List<string>();
        var continued = 0;
        // This handler calls the continuation it gets, so item10 continues through the event. The
        // silent add of item2 raises no event yet still continues, so added holds only item10
        // while continued is 2.
        ItemsManager.ItemAdded += (id, next) => { added.Add(id); next(); };
        ItemsManager.Instance.AddItem("item10", () => continued++);
        ItemsManager.Instance.AddItem("item2", () => continued++, true);
        Assert.Equal(new[] { "item10" }, added);
        Assert.Equal(2, continued);

        // The owned items must still be known after the reset, since the panel below draws both of
        // them.
        EngineLoop.Reset();
        // The book layer waits under an inactive holder as a prefab would, and LayersRoot learns
        // of it through Root.
        var holder = Go("Prefabs", null, false);
        var book = Make<ReadBookLayer>("Book", holder.transform);
        book.Title = Make<Text>("Title", book.transform);
        book.Content = Make<Text>("Content", book.transform);
        Root(book);
        var panel = Panel<InventoryPanel>(null, out var content);
        panel.SlotPrefab = Slot<InventorySlot>(content, (s, t, i, l) => { s.Title = t; s.IconImage = i; s.LockImage = l; });
        panel.SlotPrefab.gameObject.SetActive(false);
        panel.gameObject.SetActive(true);
        // Book 2 precedes Book 10 because items are ordered naturally; plain string order would
        // put Book 10 first.
        Assert.Equal(new[] { "Book 2", "Book 10" }, Titles(content));
        var slot = content.GetComponentsInChildren<InventorySlot>().Last();
        Assert.Equal("item10", slot.IconImage.sprite.name);
        Assert.False(slot.LockImage.gameObject.activeSelf);

        // Clicking an owned book's slot is expected to push a ReadBookLayer filled with that
        // book's title and text.
        slot.OnClick();
        var layer = Assert.IsType<ReadBookLayer>(LayersManager.TopLayer);
        Assert.True(layer.gameObject.activeInHierarchy);
        Assert.Equal("Book 10", layer.Title.text);
        Assert.Equal("The text of book 10.", layer.Content.text);

        // After the removal, switching the panel off and on redraws it. A childCount of 2 is the
        // template plus the one remaining slot, so no stale slot is left behind.
        ItemsManager.Instance.RemoveItem("item2", null);
        panel.gameObject.SetActive(false);
        panel.gameObject.SetActive(true);
        EngineLoop.Step();
        Assert.Equal(new[] { "Book 10" }, Titles(content));
        Assert.Equal(2, content.childCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Unlock persists and the in-game menu's IconDialog shows it; the panel draws locked and unlocked slots; a click fills the popup.</summary>
    [Fact]
    public void AchievementUnlockShowsInMenuPanelAndPopup()
    {
        OwlLocalization.SetActiveLanguage("en");
        ClearEvent(typeof(AchievementsManager), "AchievementReceived");
        Kit.Root();
        // The in-game menu is pushed before the unlock so its IconDialog can show the achievement.
        // The unlock's continuation is held until the dialog closes.
        var menu = LayersManager.Push<IngameMenuLayer>();
        var d = menu.IconDialog;
        var continued = 0;
        AchievementsManager.Instance.Unlock(() => continued++, "ach_2");
        Assert.True(d.gameObject.activeInHierarchy && d.TitleAchievment.activeSelf && d.DescriptionSmall.activeSelf);
        Assert.False(d.TitleItem.activeSelf || d.DescriptionBig.activeSelf);
        Assert.Equal("Achievement 2", d.DescriptionTextSmall.text);
        Assert.Equal("ach_2", d.Icon.sprite.name);
        Assert.Equal(0, continued);
        d.OnClose();
        Assert.Equal(1, continued);
        Assert.False(d.gameObject.activeSelf);

        // The panel lists all 21 achievements in order. Slot index 1 is ach_2, the unlocked one,
        // drawn white with no lock; index 2 is still locked and drawn gray.
        menu.ShowAchievements(true);
        EngineLoop.Step();
        var content = menu.AchievementsPanel.GetComponentInChildren<ScrollRect>().content;
        Assert.Equal(Enumerable.Range(1, 21).Select(i => "Achievement " + i), Titles(content));
        var slots = content.GetComponentsInChildren<AchievementSlot>();
        Assert.False(slots[1].LockImage.gameObject.activeSelf);
        Assert.True(slots[2].LockImage.gameObject.activeSelf);
        Assert.Equal(Color.white, slots[1].IconImage.color);
        Assert.Equal(Color.gray, slots[2].IconImage.color);
        slots[1].OnClick();
        var detail = menu.AchievementsPanel.GetComponentInChildren<AchievementsPanel>();
        Assert.True(detail.IconDialogue.activeInHierarchy);
        Assert.Equal("Achievement 2", detail.Title.text);
        Assert.Equal("Achievement 2 description.", detail.Description.text);
        Assert.Equal("ach_2", detail.Icon.sprite.name);
        Assert.Empty(EngineLoop.Exceptions);

        // The unlocked state must survive the reset, while an achievement never unlocked stays
        // locked.
        EngineLoop.Reset();
        Assert.True(AchievementsManager.Instance.IsReceived("ach_2"));
        Assert.False(AchievementsManager.Instance.IsReceived("ach_3"));
    }

    /// <summary>An owned item added again, a removal, and unlocks made again, without listeners, and locked.</summary>
    [Fact]
    public void RepeatedAddsUnlocksAndLocks()
    {
        ClearEvent(typeof(ItemsManager), "ItemAdded");
        ClearEvent(typeof(ItemsManager), "ItemRemoved");
        ClearEvent(typeof(AchievementsManager), "AchievementReceived");
        var events = new List<string>();
        var continued = 0;
        Action next = () => continued++;
        var items = ItemsManager.Instance;
        // These handlers never call their continuation. Adding the owned item1 a second time logs
        // a message, and continued is expected to be 1 after both adds. The removal fires
        // ItemRemoved and empties the owned list.
        ItemsManager.ItemAdded += (id, c) => events.Add("add " + id);
        ItemsManager.ItemRemoved += (id, c) => events.Add("remove " + id);
        items.AddItem("item1", next);
        Debug.Lines.Clear();
        items.AddItem("item1", next);
        Assert.Contains(Debug.Lines, l => l.Contains("'item1' which is already exists"));
        Assert.Equal(1, continued);
        items.RemoveItem("item1", next);
        Assert.Empty(items.GetModels());
        Assert.Equal(new[] { "add item1", "remove item1" }, events);

        var achs = AchievementsManager.Instance;
        // With no listener on AchievementReceived, Unlock runs the continuation directly, and a
        // null continuation is accepted. Unlocking ach_5 again after a listener subscribes raises
        // no event but still continues, so events stays at 2.
        achs.Unlock(null, "ach_5");
        achs.Unlock(next, "ach_6");
        Assert.Equal(2, continued);
        AchievementsManager.AchievementReceived += (id, c) => events.Add("ach " + id);
        achs.Unlock(next, "ach_5");
        Assert.Equal(3, continued);
        Assert.Equal(new[] { "ach_5", "ach_6" }, achs.GetModels().Select(a => a.ID));
        // Lock takes both ids off the received list, while GetModels(false) still returns all 21
        // defined achievements.
        achs.Lock(new[] { "ach_5", "ach_6" });
        Assert.Empty(achs.GetModels());
        Assert.Equal(2, events.Count);
        Assert.Equal(21, achs.GetModels(false).Count());
    }

    /// <summary>Models come in natural order ("item2" before "item10").</summary>
    [Fact]
    public void ModelsInNaturalOrder()
    {
        // Plain ordinal comparison would put item10 before item2, since the character 1 sorts
        // before 2.
        Assert.Equal(new[] { "item1", "item2", "item10" }, ItemsManager.Instance.GetModels(false).Select(i => i.ID));
    }

    /// <summary>Digit runs against text runs, leading zeros, prefixes, ties, and a digit run past int.</summary>
    [Fact]
    public void NaturalSortRules()
    {
        // Digit runs compare by value, so 9 precedes 10. A shorter prefix comes first, so a
        // precedes a1. The values of a1 and a01 are equal, and a1 is expected first. x2y and x2z
        // tie on 2 and split on the letter, and x10a follows both because 10 exceeds 2.
        var c = AlphanumComparatorFast.GetComparator();
        var sorted = new[] { "x10a", "b", "x2z", "a01", "x2y", "a1", "10", "9", "a" }.OrderBy(s => s, c).ToArray();
        Assert.Equal(new[] { "9", "10", "a", "a1", "a01", "b", "x2y", "x2z", "x10a" }, sorted);
        Assert.Equal(0, c.Compare("item7", "item7"));
        // A digit run too large for int is expected to throw OverflowException instead of
        // comparing.
        Assert.Throws<OverflowException>(() => c.Compare("a99999999999", "a1"));
    }
}
