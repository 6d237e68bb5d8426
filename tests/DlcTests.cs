/*
 * Tests downloadable chapters against a local bundle server folder copied from the build's
 * bundles. The tests cover the main menu's episode widgets, DLCManager's install and uninstall
 * rules, the Steam and PC strategies, the bundle manifest's JSON and dependency queries, and movie
 * playback from downloaded bundles. Server() has to run before any download, because it fills the
 * folder, points AssetBundleManager at it and clears recorded purchases. Time advances only when
 * the tests step the engine loop themselves through Step, Run or RunUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PNetJson;
using Steamworks;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DlcTests : SceneTest
{
    /// <summary>
    /// Product id prefix. Appending a chapter number gives that chapter's id, as in Chapter + "3".
    /// </summary>
    const string Chapter = "com.evtanor.onedayinlondon.chapter";

    /// <summary>A bundle server folder holding the build's bundles, ep1/scenes made big enough for several chunks.</summary>
    string Server()
    {
        var server = Path.Combine(DataPath, "server");
        // Copies every file of the build, keeping its path relative to the build folder.
        foreach (var file in Directory.GetFiles(AssetBundleManager.BuldPath, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(server, Path.GetRelativePath(AssetBundleManager.BuldPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        // Overwrites ep1/scenes with 5 << 19 = 2,621,440 zero bytes. The menu test later checks
        // that the installed copy has this exact length.
        File.WriteAllBytes(Path.Combine(server, "ep1/scenes"), new byte[5 << 19]);
        AssetBundleManager.ServerPath = server;
        BillingStore.Clear();
        return server;
    }

    /// <summary>
    /// Where an installed bundle lands under DataPath. The tests check installs and removals at
    /// these paths.
    /// </summary>
    string Local(string bundle)
    {
        return Path.Combine(DataPath, bundle);
    }

    /// <summary>
    /// Active flags in a fixed order: Coming, Buy, Download, ProgressBar, Delete, Check. The tests
    /// compare whole arrays against this order.
    /// </summary>
    static bool[] Shown(MainMenuLayer.EpisodeUiData e)
    {
        return new[] { e.Coming, e.Buy.gameObject, e.Download.gameObject, e.ProgressBar.gameObject, e.Delete.gameObject, e.Check }.Select(g => g.activeSelf).ToArray();
    }

    /// <summary>The menu's episode widgets follow the Android strategy through buy, download with progress and delete.</summary>
    [Fact]
    public void MenuDownloadsBuysAndClearsChapters()
    {
        Server();
        Kit.Root();
        var menu = LayersManager.Push<MainMenuLayer>();
        foreach (var ep in menu.Episodes)
        {
            // The test wires each button to the menu handler itself, copying the episode number
            // first so each listener keeps its own chapter.
            var n = ep.Number;
            ep.Download.onClick.AddListener(() => menu.OnDownload(n));
            ep.Delete.onClick.AddListener(() => menu.OnClear(n));
            ep.Buy.onClick.AddListener(() => menu.OnBuy(n));
        }
        EngineLoop.Step();
        // The three widgets stand for chapters 1, 3 and 4. Buying through the second one is
        // checked against chapter 3.
        var (one, three, four) = (menu.Episodes[0], menu.Episodes[1], menu.Episodes[2]);
        // At start, chapter 1 shows only Download, chapter 3 only Buy, and chapter 4 only Coming.
        Assert.Equal(new[] { false, false, true, false, false, false }, Shown(one));
        Assert.Equal(new[] { false, true, false, false, false, false }, Shown(three));
        Assert.Equal(new[] { true, false, false, false, false, false }, Shown(four));

        // Buying a chapter with no recorded purchase leaves it Released and logs that it was not
        // paid.
        three.Buy.onClick.Invoke();
        EngineLoop.Step();
        Assert.Equal(DLCStatus.Released, DLCManager.GetStatus(3));
        Assert.Contains(Debug.Lines, l => l.Contains(Chapter + "3 not paid"));

        one.Download.onClick.Invoke();
        var progress = new List<float>();
        // Samples the bar each step while it is visible. At least two samples are needed, one
        // strictly between 0 and 1, and the samples must never decrease.
        Assert.True(EngineLoop.RunUntil(() =>
        {
            if (one.ProgressBar.gameObject.activeSelf)
                progress.Add(one.ProgressBar.value);
            return one.Check.activeSelf;
        }, 20));
        Assert.True(progress.Count >= 2 && progress.Any(v => v > 0 && v < 1));
        Assert.Equal(progress.OrderBy(v => v), progress);
        Assert.Equal(new[] { false, false, false, false, true, true }, Shown(one));
        Assert.Equal(5 << 19, new FileInfo(Local("ep1/scenes")).Length);
        // Installing chapter 1 also brings its dependencies: the shared art bundle and the movie
        // file.
        Assert.True(File.Exists(Local("common/art")) && File.Exists(Local("movies/intro_ru.mp4")));

        // Delete only opens a confirmation message, so the bundle stays on disk until the
        // message's first button is clicked.
        one.Delete.onClick.Invoke();
        Assert.True(File.Exists(Local("ep1/scenes")));
        ((MessageLayer)LayersManager.TopLayer).ButtonsRoot.GetChild(0).GetComponent<Button>().onClick.Invoke();
        EngineLoop.Step();
        Assert.False(LayersManager.Contains<MessageLayer>());
        Assert.Equal(DLCStatus.Bought, DLCManager.GetStatus(1));
        // After deletion the chapter is back to Bought. The shared art is removed too, since no
        // other chapter is installed at this point.
        Assert.False(File.Exists(Local("ep1/scenes")) || File.Exists(Local("common/art")));
        Assert.True(one.Download.gameObject.activeSelf);

        // With the purchase recorded, Buy installs chapter 3 directly. The shared art returns, and
        // chapter 1 stays uninstalled.
        BillingStore.RecordPurchase(Chapter + "3");
        three.Buy.onClick.Invoke();
        Assert.True(EngineLoop.RunUntil(() => three.Check.activeSelf, 20));
        Assert.True(File.Exists(Local("ep3/art")) && File.Exists(Local("common/art")));
        Assert.False(File.Exists(Local("ep1/scenes")));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>A refused install or uninstall, a chapter's scene loaded only through its bundles, a shared bundle kept, a download stopped midway; Steam and PC answers.</summary>
    [Fact]
    public void DlcRulesSharedBundlesStoppedDownloadAndDesktopStrategies()
    {
        Server();
        // Installing unbought chapter 3 and uninstalling never-installed chapter 2 are both
        // refused. Progress is -1 for a chapter that is not downloading.
        Assert.False(DLCManager.InstallDlc(3));
        Assert.False(DLCManager.UninstallDlc(2));
        Assert.Equal(DLCStatus.Promised, DLCManager.GetStatus(5));
        Assert.Equal(-1, DLCManager.GetInstallProgress(2));

        Assert.True(DLCManager.InstallDlc(2));
        Assert.True(EngineLoop.RunUntil(() => DLCManager.GetStatus(2) == DLCStatus.Installed, 20));
        // A plain SceneManager load of a chapter scene leaves Start active. The scene activates
        // only through DLCManager.LoadSceneAsync once activation is allowed.
        SceneManager.LoadScene("Day03");
        EngineLoop.Step();
        Assert.Equal("Start", SceneManager.GetActiveScene().name);
        DLCManager.LoadSceneAsync("Day03").allowSceneActivation = true;
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Day03", 20));
        // After one step chapter 1 is mid-download, so uninstalling it here cancels the transfer.
        Assert.True(DLCManager.InstallDlc(1));
        EngineLoop.Step();
        Assert.Equal(DLCStatus.Downloading, DLCManager.GetStatus(1));
        Assert.InRange(DLCManager.GetInstallProgress(1), 0.1f, 0.9f);
        Assert.True(DLCManager.UninstallDlc(1));
        EngineLoop.Run(0.2f);
        // A cancelled download returns the chapter to Bought and leaves no .part files and no
        // ep1/scenes. Chapter 2 remains Installed.
        Assert.Equal(DLCStatus.Bought, DLCManager.GetStatus(1));
        Assert.Empty(Directory.GetFiles(DataPath, "*.part*", SearchOption.AllDirectories));
        Assert.False(File.Exists(Local("ep1/scenes")));
        Assert.Equal(DLCStatus.Installed, DLCManager.GetStatus(2));

        Assert.True(DLCManager.InstallDlc(1));
        Assert.True(EngineLoop.RunUntil(() => DLCManager.GetStatus(1) == DLCStatus.Installed, 20));
        // With chapters 1 and 2 installed, removing 2 deletes ep2/scenes but keeps common/art,
        // because chapter 1 still depends on it.
        Assert.True(DLCManager.UninstallDlc(2));
        Assert.False(File.Exists(Local("ep2/scenes")));
        Assert.True(File.Exists(Local("common/art")));
        Assert.Equal(DLCStatus.Installed, DLCManager.GetStatus(1));
        Assert.Empty(EngineLoop.Exceptions);

        // With no installed Steam DLCs the statuses read Locked, Locked, Released, Promised.
        // Install and uninstall of chapter 3 are then both refused.
        SteamApps.InstalledDlcs.Clear();
        var steam = new SteamDLCStrategy();
        Assert.Equal(new[] { DLCStatus.Locked, DLCStatus.Locked, DLCStatus.Released, DLCStatus.Promised }, Enumerable.Range(1, 4).Select(steam.GetStatus));
        Assert.False(steam.InstallDlc(3));
        Assert.False(steam.UninstallDlc(3));
        // Adding this id makes chapter 3 read Installed. Uninstalling it then succeeds and returns
        // the chapter to Released.
        SteamApps.InstalledDlcs.Add(new AppId_t(511780));
        Assert.Equal(DLCStatus.Installed, steam.GetStatus(3));
        Assert.True(steam.UninstallDlc(3));
        Assert.Equal(DLCStatus.Released, steam.GetStatus(3));
        Assert.False(steam.DlcCanBeDownloaded);
        // The raw PC strategy reports chapters 1 to 3 as Locked and chapter 4 as Promised.
        var pc = new RawPCDLCStrategy();
        Assert.Equal(new[] { DLCStatus.Locked, DLCStatus.Locked, DLCStatus.Locked, DLCStatus.Promised }, Enumerable.Range(1, 4).Select(pc.GetStatus));
    }

    static AssetBundleManifest BuildManifest()
    {
        // Hand-built dependency lists. Each episode's scenes bundle needs common/art, ep3/scenes
        // also needs ep3/art, and the two art bundles need nothing.
        var unity = new AssetBundleManifest();
        unity.Bundles["ep1/scenes"] = new[] { "common/art" };
        unity.Bundles["ep2/scenes"] = new[] { "common/art" };
        unity.Bundles["ep3/scenes"] = new[] { "common/art", "ep3/art" };
        unity.Bundles["common/art"] = new string[0];
        unity.Bundles["ep3/art"] = new string[0];
        return unity;
    }

    /// <summary>A manifest made from the build and the movie data matches the shipped one and round-trips through JSON.</summary>
    [Fact]
    public void ManifestCreatedFromBuildMatchesShippedAndRoundTrips()
    {
        var shipped = new BundlesManifest(JSONValue.Parse(Resources.Load<TextAsset>("bundles_android").text));
        // Merging the build manifest with the movie data must yield no differences from the
        // shipped resource.
        var made = BundlesManifest.Create(BuildManifest(), VideoManager.Movies);
        Assert.Empty(made.CompareTo(shipped));
        // Serialising, parsing and serialising again must give identical JSON text.
        var again = new BundlesManifest(JSONValue.Parse(made.ToJson().ToString()));
        Assert.Equal(made.ToJson().ToString(), again.ToJson().ToString());

        // Movie bundles for each language are added to ep1/scenes after common/art.
        Assert.Equal(new[] { "common/art", "movies/intro_en", "movies/intro_ru" }, again["ep1/scenes"].Dependencies);
        Assert.Equal(52, again["ep1/scenes"].Size);
        // The manifest gives common/art episode 1, whereas MatchEpisode on that name gives 0 in
        // the next test.
        Assert.Equal(new[] { 1, 1, 3, 1 }, new[] { "common/art", "movies/intro_ru", "ep3/art", "ep1/scenes" }.Select(b => again[b].Episode));
        Assert.Equal("ep1/scenes", again.GetDataByScene("Day02").Name);
        Assert.True(again.ContainsScene("Day04") && !again.ContainsScene("MainScene"));
        // Scene dependencies list the scene's own bundle first, then what that bundle needs.
        Assert.Equal(new[] { "ep3/scenes", "common/art", "ep3/art" }, again.GetSceneDependencies("Day04"));
        // Without the flag, only bundles of episode 3 are returned. With it, their dependencies
        // such as common/art are added.
        Assert.Equal(new[] { "ep3/scenes", "ep3/art" }, again.GetBundlesFromEpisode(3));
        Assert.Equal(new[] { "ep3/scenes", "common/art", "ep3/art" }, again.GetBundlesFromEpisode(3, true));
        // The stable sort on "starts with ep3" moves episode 3's bundles last without reordering
        // the rest. The expected list has common/art only once, although both episodes depend on
        // it.
        Assert.Equal(new[] { "ep2/scenes", "common/art", "ep3/scenes", "ep3/art" }, again.GetBundlesFromEpisodes(2, 3).OrderBy(b => b.StartsWith("ep3")));
    }

    /// <summary>Differences, repeated movie dependencies, unknown names and episode patterns.</summary>
    [Fact]
    public void ManifestDiffsDuplicatesAndUnknownNames()
    {
        var json = JSONValue.Parse(Resources.Load<TextAsset>("bundles_android").text);
        var a = new BundlesManifest(json);
        // Replacing one stored value with "0" and renaming ep3/art to ep4/art yields one changed
        // entry and one renamed entry.
        var text = json.ToString().Replace("6d43ae416f7ce33c34cd021a4f1077b9", "0").Replace("\"ep3/art\"", "\"ep4/art\"");
        var b = new BundlesManifest(JSONValue.Parse(text));
        // "-" marks a bundle only in a, "!" one present in both but different, and "+" one only in
        // b. Sorting by '+' puts additions last.
        Assert.Equal(new[] { "- ep3/art", "! ep2/scenes", "+ ep4/art" }, a.CompareTo(b).OrderBy(d => d[0] == '+'));

        // The shipped manifest already lists the movies, so adding them again leaves ep1/scenes
        // with three dependencies, not five.
        a.AddMoviesDependencies(VideoManager.Movies);
        Assert.Equal(3, a["ep1/scenes"].Dependencies.Count());
        // ToList forces the sequence, so the throw happens inside the lambda even if the lookup is
        // deferred. The message names the missing key.
        var unknownScene = Assert.Throws<KeyNotFoundException>(() => a.GetSceneDependencies("Day99").ToList());
        Assert.Contains("Day99", unknownScene.Message);
        var unknownBundle = Assert.Throws<KeyNotFoundException>(() => a.GetBundleDependencies("nope").ToList());
        Assert.Contains("nope", unknownBundle.Message);

        // The episode number is read from an epN segment anywhere in the path: "x/ep5/y" gives 5,
        // while a name without one, like common/art, gives 0. The test expects 0 for ep6/a.
        Assert.Equal(new[] { 2, 0, 5, 0 }, new[] { "ep2/intro", "common/art", "x/ep5/y", "ep6/a" }.Select(BundlesManifest.MatchEpisode));
    }

    /// <summary>A downloaded movie plays from its bundle's file in the active language, then the callbacks run in order.</summary>
    [Fact]
    public void MobileVideoPlaysDownloadedMovieThenCallbacks()
    {
        Server();
        DLCManager.InstallDlc(1);
        Assert.True(EngineLoop.RunUntil(() => DLCManager.GetStatus(1) == DLCStatus.Installed, 20));
        OwlLocalization.SetActiveLanguage("ru");
        var calls = new List<string>();
        Handheld.PlayedMovies.Clear();
        // The first callback records how many movies had been played when it ran, so "a1" shows it
        // ran after playback. The null callback is skipped, and the last one runs after the first.
        new MobileVideoService().PlayVideo("intro", false, () => calls.Add("a" + Handheld.PlayedMovies.Count), null, () => calls.Add("b"));
        // The path is built from DataPath, the movies folder, and the movie name with the active
        // language's suffix. The file exists because chapter 1's download placed it there.
        Assert.Equal(new[] { DataPath + "/movies/intro_ru.mp4" }, Handheld.PlayedMovies);
        Assert.True(File.Exists(Handheld.PlayedMovies[0]));
        Assert.Equal(new[] { "a1", "b" }, calls);
    }

    /// <summary>A language without its own file plays the first listed; an unknown movie throws before playing.</summary>
    [Fact]
    public void MobileVideoFallbackLanguageAndUnknownMovie()
    {
        // No German file is listed, so the first listed language, English, is played.
        OwlLocalization.SetActiveLanguage("de");
        Handheld.PlayedMovies.Clear();
        var service = new MobileVideoService();
        service.PlayVideo("intro", true);
        Assert.EndsWith("/movies/intro_en.mp4", Handheld.PlayedMovies.Single());
        var called = false;
        // An unknown movie throws before anything plays or any callback runs.
        Assert.Throws<KeyNotFoundException>(() => service.PlayVideo("outro", false, () => called = true));
        Assert.False(called);
        Assert.Single(Handheld.PlayedMovies);
    }
}
