/*
 * Holds the list of downloadable asset bundles: each bundle's dependencies, hash, size and
 * episode, plus a map from scene name to the bundle that contains it. It can be read from and
 * written to JSON, compared with another manifest, and queried for the full dependency closure of
 * bundles, scenes or episodes. Create builds it in the editor from Unity's build manifest and the
 * movie data. It first registers the bundles and scenes, then adds movie dependencies to the scene
 * bundles, and finally assigns episode numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

using PNetJson;

public class BundlesManifest
{
    /// <summary>
    /// Record for one bundle: name, dependency names, content hash, byte size and episode number,
    /// which stays 0 until assigned.
    /// </summary>
    public class BundleData
    {
        List<string> _dependencies;

        /// <summary>
        /// Leaves _dependencies null; the JSON constructor and the Create factories fill it before
        /// AddDependency can use it.
        /// </summary>
        private BundleData(string asset)
        {
            Name = asset;
        }

        public BundleData(PNetJson.JSONValue json) : this(json["name"].Str)
        {
            _dependencies = new List<string>(json["dependencies"].Array.Select(e => e.Str));
            Hash = (string)json["hash"];
            // Size is stored as a string in JSON, as ToJson writes it, and parsed back to long
            // here.
            Size = long.Parse((string)json["size"]);
            Episode = (int)json["ep"];
        }

        public IEnumerable<string> Dependencies
        {
            get { return _dependencies; }
        }

        public string Name { get; private set; }

        public long Size { get; private set; }

        public string Hash { get; private set; }

	    public int Episode { get; private set; }

        public void SetEpisode(int ep)
        {
            Episode = ep;
        }

        /// <summary>
        /// The linear Contains keeps the list free of duplicates, so merging the same movie bundles
        /// twice adds nothing.
        /// </summary>
        public void AddDependency(string bundle)
        {
            if (!_dependencies.Contains(bundle))
            {
                _dependencies.Add(bundle);
            }
        }

        public void AddDependencies(IEnumerable<string> bundles)
        {
            foreach (var bundle in bundles)
            {
                AddDependency(bundle);
            }
        }

        public PNetJson.JSONValue ToJson()
        {
            return new PNetJson.JSONObject(
                new PNetJson.JOPair("name", Name),
                new PNetJson.JOPair("dependencies", new PNetJson.JSONArray(Dependencies.Select(d => new PNetJson.JSONValue(d)))),
                new PNetJson.JOPair("hash", Hash),
                new PNetJson.JOPair("size", Size.ToString()),
                new PNetJson.JOPair("ep", Episode)
            );
        }

        /// <summary>
        /// Dependencies come from Unity's build manifest; hash and size come from the built bundle
        /// file under the build path.
        /// </summary>
        public static BundleData Create(string asset, AssetBundleManifest manifest)
        {
            return new BundleData(asset)
            {
                _dependencies = new List<string>(manifest.GetAllDependencies(asset)),
                Hash = AssetBundleManager.MD5HashByAsset(asset),
                Size = new FileInfo(Path.Combine(AssetBundleManager.BuldPath, asset)).Length
            };
        }

        public static BundleData CreateAndroid(string asset, string fileName, AssetBundleManifest manifest)
        {
            // Hash and size describe the raw movie file, not a built bundle. For example, fileName
            // "intro" reads movies/android/intro.mp4 under the project data folder.
            var path = Path.Combine("movies", Path.Combine("android", fileName)) + ".mp4";

            return new BundleData(asset)
            {
                _dependencies = new List<string>(manifest.GetAllDependencies(asset)),
                Hash = AssetBundleManager.MD5HashByPath(path),
                Size = new FileInfo(Path.Combine(Application.dataPath, path)).Length
            };
        }

        public static BundleData CreateIos(string asset, string fileName, AssetBundleManifest manifest)
        {
            var path = Path.Combine("movies", Path.Combine("ios", fileName)) + ".mp4";

            return new BundleData(asset)
            {
                _dependencies = new List<string>(manifest.GetAllDependencies(asset)),
                Hash = AssetBundleManager.MD5HashByPath(path),
                Size = new FileInfo(Path.Combine(Application.dataPath, path)).Length
            };
        }
    }

    Dictionary<string, BundleData> _bundles;
    Dictionary<string, string> _scenes;

    public BundlesManifest()
    {
        _bundles = new Dictionary<string, BundleData>();
        _scenes = new Dictionary<string, string>();
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated bundle or scene name, so duplicates fail here instead of
    /// overwriting.
    /// </summary>
    public BundlesManifest(PNetJson.JSONValue json) : this()
    {
        foreach (var c in json["bundles"])
        {
            var data = new BundleData(c);
            _bundles.Add(data.Name, data);
        }

        foreach (var s in json["scenes"].Obj)
        {
            _scenes.Add(s.Key, (string)s.Value);
        }
    }

    public static string Filename
    {
        get
        {
            return "bundles_android.json";
        }
    }

    public IEnumerable<BundleData> Bundles
    {
        get { return _bundles.Values; }
    }

    public IEnumerable<string> ScenesBundles
    {
        get { return _scenes.Values; }
    }

    public BundleData this[string name]
    {
        get
        {
            return _bundles[name];
        }
    }

    /// <summary>
    /// Two lookups: scene name to bundle name, then bundle name to its record; a missing key at
    /// either step throws.
    /// </summary>
    public BundleData GetDataByScene(string sceneName)
    {
        var bundleName = _scenes[sceneName];
        return _bundles[bundleName];
    }

    // Returns list of diffs. Prefix:
    // - : this build contains bundle, but other build not
    // + : other build contents bundle, but this build is not
    // ! : other bundle exists in both bundles, but has different hash
    public IEnumerable<string> CompareTo(BundlesManifest other)
    {
        // Evaluated lazily: removals come first, from this manifest's keys, then additions and
        // hash changes from the other's. Example: this {a, b} and other {b with a new hash, c}
        // yield "- a", "! b", "+ c".
        foreach (var bundle in _bundles.Keys)
        {
            if (!other._bundles.ContainsKey(bundle))
            {
                yield return "- " + bundle;
            }
        }

        foreach (var bundle in other._bundles.Keys)
        {
            if (!_bundles.ContainsKey(bundle))
            {
                yield return "+ " + bundle;
            }
            else if (_bundles[bundle].Hash != other._bundles[bundle].Hash)
            {
                yield return "! " + bundle;
            }
        }
    }


    /// <summary>
    /// Yields the closure of each name in turn without removing repeats; callers apply Distinct.
    /// </summary>
    public IEnumerable<string> GetBundleDependencies(IEnumerable<string> bundleNames)
    {
        foreach (var bundleName in bundleNames)
        {
            foreach (var v in GetBundleDependencies(bundleName))
            {
                yield return v;
            }
        }
    }

    /// <summary>
    /// Depth-first: the bundle itself comes first, then each dependency and its dependencies. For
    /// A→B→C it yields A, B, C, plus C again if A also lists C. As an iterator, it throws for an
    /// unknown name only when enumeration reaches that name.
    /// </summary>
    public IEnumerable<string> GetBundleDependencies(string bundleName)
    {
        BundleData data;

        if (!_bundles.TryGetValue(bundleName, out data))
        {
            throw new KeyNotFoundException(string.Format("wrong bundle name '{0}'", bundleName));
        }

        yield return data.Name;
        foreach (string v in GetBundleDependencies(data.Dependencies))
        {
            yield return v;
        }
    }

    /// <summary>
    /// Makes each scene's bundle depend on every bundle of the movies shown in that scene; a scene
    /// missing from the map throws.
    /// </summary>
    public void AddMoviesDependencies(IEnumerable<VideoManager.MovieData> data)
    {
        foreach (var movie in data)
        {
            foreach (var sceneName in movie.Scenes)
            {
                _bundles[_scenes[sceneName]].AddDependencies(movie.AllBundles);
            }
        }
    }

    /// <summary>
    /// This method is not an iterator, so an unknown scene throws at the call, while unknown
    /// bundles further down throw during enumeration.
    /// </summary>
    public IEnumerable<string> GetSceneDependencies(string scene)
    {
        string bundle;
        if (!_scenes.TryGetValue(scene, out bundle))
        {
            throw new KeyNotFoundException(string.Format("wrong scene name '{0}'", scene));
        }

        return GetBundleDependencies(bundle);
    }

    /// <summary>
    /// Without recursive, only bundles tagged with this episode are returned. With it, their
    /// dependencies are added and duplicates removed, which can bring in bundles tagged with other
    /// episodes.
    /// </summary>
    public IEnumerable<string> GetBundlesFromEpisode(int episode, bool recursive = false)
    {
        var res = _bundles.Values.Where(b => b.Episode == episode).Select(b => b.Name);

        if (recursive)
        {
            return GetBundleDependencies(res).Distinct();
        }

        return res;
    }

    /// <summary>
    /// Always expands dependencies, like the recursive form of GetBundlesFromEpisode, for several
    /// episodes at once.
    /// </summary>
    public IEnumerable<string> GetBundlesFromEpisodes(params int[] episodes)
    {
        var bundles = _bundles.Values.Where(b => episodes.Contains(b.Episode)).Select(b => b.Name);
        return GetBundleDependencies(bundles).Distinct();
    }

    public bool ContainsScene(string scene)
    {
        return _scenes.ContainsKey(scene);
    }

    public JSONValue ToJson()
    {
        return new JSONObject(
            new JOPair("bundles", new JSONArray(_bundles.Values.Select(b => b.ToJson()))),
            new JOPair("scenes", new JSONObject(_scenes.Select(s => new JOPair(s.Key, s.Value))))
        );
    }

    /// <summary>
    /// Pattern i matches bundles under ep(i+1)/; MatchEpisode turns that index into the episode
    /// number.
    /// </summary>
    static string[] _episodePattern = new[] { @"ep1/.*", @"ep2/.*", @"ep3/.*", @"ep4/.*", @"ep5/.*" };
    public static BundlesManifest Create(AssetBundleManifest manifest, IEnumerable<VideoManager.MovieData> moviesData)
    {
        var res = new BundlesManifest();

        var bundles = manifest.GetAllAssetBundles();
        foreach (var b in bundles)
        {
            res._bundles.Add(b, BundleData.Create(b, manifest));

            if (MatchEpisode(b) != 0)
            {
                // Scene names are read by loading the built bundle. Unload(true) releases it and
                // its loaded objects before the next bundle is loaded.
                var bundle = AssetBundle.LoadFromFile(Path.Combine("Assets/AssetBundles", b));
                var ss = bundle.GetAllScenePaths();
                foreach (var s in ss)
                {
                    // Scenes are keyed by file name without extension, so two same-named scenes in
                    // different bundles make Add throw.
                    res._scenes.Add(Path.GetFileNameWithoutExtension(s), b);
                }
                bundle.Unload(true);
            }
        }

        foreach (var data in moviesData)
        {
            foreach (var kvp in data.Bundles)
            {
                // The movie data maps each movie file name (key) to its bundle name (value).
                var assetName = kvp.Value;
                var fileName = kvp.Key;
                res._bundles.Add(assetName, BundleData.CreateAndroid(assetName, fileName, manifest));
                
                if (MatchEpisode(assetName) != 0)
                {
                    var bundle = AssetBundle.LoadFromFile(Path.Combine("Assets/AssetBundles", assetName));
                    var ss = bundle.GetAllScenePaths();
                    foreach (var s in ss)
                    {
                        res._scenes.Add(Path.GetFileNameWithoutExtension(s), assetName);
                    }
                    bundle.Unload(true);
                }
            }
        }

        foreach (var data in moviesData)
        {
            foreach (var sceneName in data.Scenes)
            {
                res._bundles[res._scenes[sceneName]].AddDependencies(data.AllBundles);
            }
        }

        // patch bundles' episodes
        var episodeSceneBundles = new List<string>[] { new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>() };
        // Scene bundles always match a pattern, so ep is 1..5 and indexes episodeSceneBundles
        // directly; a scene bundle outside the patterns would give index -1 and throw.
        foreach (var bundle in res._scenes.Values)
        {
            // Scene bundles take their episode from their path; other bundles are tagged below
            // through dependencies.
            var ep = MatchEpisode(bundle);
            episodeSceneBundles[ep - 1].Add(bundle);
            res._bundles[bundle].SetEpisode(ep);
        }

        // Episodes are processed in ascending order and only untagged bundles are set, so a bundle
        // shared by episodes 1 and 3 ends up in episode 1.
        for (int i = 0; i < episodeSceneBundles.Length; ++i)
        {
            foreach (var b in res.GetBundleDependencies(episodeSceneBundles[i].ToArray()).Distinct())
            {
                var bdata = res._bundles[b];
                if (bdata.Episode == 0)
                {
                    bdata.SetEpisode(i + 1);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Regex.IsMatch is unanchored and the first match wins. "scenes/ep2/street" gives 2, and a
    /// name without an epN/ segment gives 0.
    /// </summary>
    public static int MatchEpisode(string bundleName)
    {
        for (var i = 0; i < _episodePattern.Length; ++i)
        {
            if (Regex.IsMatch(bundleName, _episodePattern[i]))
            {
                return i + 1;
            }
        }
        return 0;
    }
}
