using System.Collections.Generic;
using System.Linq;
using PNetJson;
using UnityEngine;

/// <summary>
/// Full-screen movies: the movie data (Resources/movies) and whether one is playing.
/// </summary>
public class VideoManager : BaseManager<VideoManager>
{
    /// <summary>
    /// A movie: the scenes showing it and its files, one per language, each shipped in its own
    /// bundle.
    /// </summary>
    public class MovieData
    {
        private Dictionary<string, string> _languages = new Dictionary<string, string>();
        private Dictionary<string, string> _bundles = new Dictionary<string, string>();

        public MovieData(JSONValue json)
        {
            Name = json["name"].Str;
            Scenes = json["scenes"].Array.Select(s => s.Str).ToArray();
            foreach (var pair in json["languages"].Obj)
            {
                _languages.Add(pair.Key, (string)pair.Value);
            }
            foreach (var pair in json["bundles"].Obj)
            {
                _bundles.Add(pair.Key, (string)pair.Value);
            }
        }

        public string Name { get; private set; }

        public IEnumerable<string> Scenes { get; private set; }

        /// <summary>
        /// File name to the bundle holding it.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Bundles
        {
            get { return _bundles; }
        }

        public IEnumerable<string> AllBundles
        {
            get { return _bundles.Values; }
        }

        /// <summary>
        /// The file for the active language; the first listed when that language has none.
        /// </summary>
        public string GetRealName()
        {
            string file;
            return _languages.TryGetValue(OwlLocalization.ActiveLanguage, out file) ? file : _languages.Values.First();
        }

        public string GetBundle(string realName)
        {
            return _bundles[realName];
        }
    }

    private static Dictionary<string, MovieData> _movies;

    /// <summary>
    /// Set by the movie player while a movie is on screen; the parallax stops meanwhile.
    /// </summary>
    public bool IsPlaying { get; set; }

    public static IEnumerable<MovieData> Movies
    {
        get { return MoviesByName.Values; }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown movie.
    /// </summary>
    public static MovieData GetMovieData(string name)
    {
        return MoviesByName[name];
    }

    private static Dictionary<string, MovieData> MoviesByName
    {
        get
        {
            if (_movies == null)
            {
                var json = JSONValue.Parse(Resources.Load<TextAsset>("movies").text);
                _movies = json["movies"].Array.Select(m => new MovieData(m)).ToDictionary(m => m.Name);
            }
            return _movies;
        }
    }
}
