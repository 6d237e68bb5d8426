using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using PNetJson;
using UnityEngine;

/// <summary>
/// The DLC chapters' bundles listed in the bundles manifest (Resources, BundlesManifest.Filename):
/// downloads them from the bundle server into persistentDataPath, removes them, and loads the
/// ones a scene needs. Movie bundles are the movie files themselves, kept as bundle + ".mp4".
/// </summary>
public static class AssetBundleManager
{
    /// <summary>
    /// Bytes copied per frame while downloading.
    /// </summary>
    const int ChunkSize = 1 << 20;

    private static BundlesManifest _manifest;
    private static HashSet<string> _movieBundles;
    private static string _serverPath;
    private static Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>();
    private static Dictionary<int, KeyValuePair<Coroutine, Action>> _downloads = new Dictionary<int, KeyValuePair<Coroutine, Action>>();

    /// <summary>
    /// Where the built bundles are written.
    /// </summary>
    public static string BuldPath
    {
        get { return Path.Combine(Application.dataPath, "AssetBundles"); }
    }

    /// <summary>
    /// The bundle server's folder, holding the bundles under their file names; the build folder
    /// unless set.
    /// </summary>
    public static string ServerPath
    {
        get { return _serverPath ?? BuldPath; }
        set { _serverPath = value; }
    }

    private static BundlesManifest Manifest
    {
        get
        {
            if (_manifest == null)
            {
                var asset = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(BundlesManifest.Filename));
                _manifest = new BundlesManifest(JSONValue.Parse(asset.text));
            }
            return _manifest;
        }
    }

    private static bool IsMovie(string bundle)
    {
        if (_movieBundles == null)
        {
            _movieBundles = new HashSet<string>(VideoManager.Movies.SelectMany(m => m.AllBundles));
        }
        return _movieBundles.Contains(bundle);
    }

    private static string FileName(string bundle)
    {
        return IsMovie(bundle) ? bundle + ".mp4" : bundle;
    }

    private static string LocalPath(string bundle)
    {
        return Path.Combine(Application.persistentDataPath, FileName(bundle));
    }

    /// <summary>
    /// True when every bundle of the chapter, with what it depends on, is on the device.
    /// </summary>
    public static bool DlcDownloaded(int dlcId)
    {
        return Manifest.GetBundlesFromEpisode(dlcId, true).All(b => File.Exists(LocalPath(b)));
    }

    /// <summary>
    /// Starts copying the chapter's missing bundles from the server; progress runs from 0 to 1
    /// by bytes. A bundle is written beside its place and moved in once whole.
    /// </summary>
    public static DLCAsyncOperation DownloadBundlesForDlc(int dlcId)
    {
        Action done;
        var op = new DLCAsyncOperation(out done);
        op.progress = 0f;
        var bundles = Manifest.GetBundlesFromEpisode(dlcId, true).ToList();
        var routine = DLCManager.Instance.StartCoroutine(DownloadRoutine(dlcId, bundles, op, done));
        if (!op.isDone)
        {
            _downloads[dlcId] = new KeyValuePair<Coroutine, Action>(routine, done);
        }
        return op;
    }

    private static IEnumerator DownloadRoutine(int dlcId, List<string> bundles, DLCAsyncOperation op, Action done)
    {
        long total = bundles.Sum(b => new FileInfo(Path.Combine(ServerPath, FileName(b))).Length);
        long copied = 0;
        var buffer = new byte[ChunkSize];
        foreach (var bundle in bundles)
        {
            var source = Path.Combine(ServerPath, FileName(bundle));
            var target = LocalPath(bundle);
            long length = new FileInfo(source).Length;
            if (File.Exists(target))
            {
                copied += length;
                continue;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // Each chapter writes its own part, as two chapters may fetch a shared bundle at once.
            var part = target + ".part" + dlcId;
            File.WriteAllBytes(part, new byte[0]);
            // Files are opened per chunk, so a download stopped between frames holds none.
            for (long offset = 0; offset < length; )
            {
                int read;
                using (var from = File.OpenRead(source))
                {
                    from.Position = offset;
                    read = from.Read(buffer, 0, buffer.Length);
                }
                using (var to = new FileStream(part, FileMode.Append))
                {
                    to.Write(buffer, 0, read);
                }
                offset += read;
                copied += read;
                op.progress = (float)copied / total;
                yield return null;
            }
            File.Move(part, target, true);
        }
        op.progress = 1f;
        _downloads.Remove(dlcId);
        done();
    }

    /// <summary>
    /// states[n] tells whether chapter n stays installed: downloads of the others stop (their
    /// operations end) and every bundle no kept chapter needs is deleted.
    /// </summary>
    public static void RemoveDlcs(bool[] states)
    {
        foreach (var download in _downloads.Where(d => !states[d.Key]).ToList())
        {
            DLCManager.Instance.StopCoroutine(download.Value.Key);
            _downloads.Remove(download.Key);
            download.Value.Value();
            foreach (var part in Manifest.Bundles.Select(b => LocalPath(b.Name) + ".part" + download.Key).Where(File.Exists))
            {
                File.Delete(part);
            }
        }

        var episodes = Enumerable.Range(0, states.Length).Where(i => states[i]).ToArray();
        var keep = new HashSet<string>(Manifest.GetBundlesFromEpisodes(episodes));
        foreach (var bundle in Manifest.Bundles.Select(b => b.Name).Where(b => !keep.Contains(b)))
        {
            if (File.Exists(LocalPath(bundle)))
            {
                File.Delete(LocalPath(bundle));
            }
        }
    }

    public static bool HaveSceneInAssets(string sceneName)
    {
        return Manifest.ContainsScene(sceneName);
    }

    /// <summary>
    /// Loads the bundles the scene needs from the device and unloads the other loaded ones;
    /// movie files are left to the movie player.
    /// </summary>
    public static void LoadBundlesForScene(string sceneName)
    {
        foreach (var bundle in BundlesToLoad(sceneName))
        {
            _loaded[bundle] = AssetBundle.LoadFromFile(LocalPath(bundle));
        }
    }

    /// <summary>
    /// As LoadBundlesForScene, a bundle a frame, with progress from 0 to 1.
    /// </summary>
    public static DLCAsyncOperation LoadBundlesForSceneAsync(string sceneName)
    {
        Action done;
        var op = new DLCAsyncOperation(out done);
        op.progress = 0f;
        DLCManager.Instance.StartCoroutine(LoadRoutine(BundlesToLoad(sceneName), op, done));
        return op;
    }

    private static IEnumerator LoadRoutine(List<string> bundles, DLCAsyncOperation op, Action done)
    {
        for (int i = 0; i < bundles.Count; i++)
        {
            var request = AssetBundle.LoadFromFileAsync(LocalPath(bundles[i]));
            while (!request.isDone)
            {
                yield return null;
            }
            _loaded[bundles[i]] = request.assetBundle;
            op.progress = (i + 1f) / bundles.Count;
        }
        op.progress = 1f;
        done();
    }

    /// <summary>
    /// Unloads the loaded bundles the scene does not need and returns the needed ones not yet
    /// loaded.
    /// </summary>
    private static List<string> BundlesToLoad(string sceneName)
    {
        var needed = Manifest.GetSceneDependencies(sceneName).Distinct().Where(b => !IsMovie(b)).ToList();
        foreach (var bundle in _loaded.Keys.Except(needed).ToList())
        {
            if (_loaded[bundle] != null)
            {
                _loaded[bundle].Unload(false);
            }
            _loaded.Remove(bundle);
        }
        return needed.Where(b => !_loaded.ContainsKey(b)).ToList();
    }

    public static string MD5HashByAsset(string asset)
    {
        return MD5HashByPath(Path.Combine(BuldPath, asset));
    }

    /// <summary>
    /// Lower-case hex MD5 of a file; a relative path is taken from the Assets folder.
    /// </summary>
    public static string MD5HashByPath(string path)
    {
        using (var md5 = MD5.Create())
        {
            var hash = md5.ComputeHash(File.ReadAllBytes(Path.Combine(Application.dataPath, path)));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }
    }
}
