/*
 * Plays a named video on handheld devices. It resolves the video's bundle name through
 * VideoManager's movie data, then plays the matching mp4 from persistent data full screen, where
 * any input cancels it. Completion callbacks run as soon as the play call returns.
 */
using System;
using UnityEngine;

public class MobileVideoService : IVideoService
{
    public string MoviesFolder
    {
        // Format string in which {0} is the bundle name, so a bundle named intro gives
        // persistentDataPath/intro.mp4.
        get { return Application.persistentDataPath + "/{0}.mp4"; }
    }

    public void Initialize()
    {
    }

    public void PlayVideo(string name, bool allowSkip, params Action[] onComplete)
    {
        var md = VideoManager.GetMovieData(name);
        var realName = md.GetRealName();
        var bundle = md.GetBundle(realName);

        Debug.Log("||||movie|||||" + string.Format(MoviesFolder, bundle));

        Handheld.PlayFullScreenMovie(string.Format(MoviesFolder, bundle), Color.black,
                FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);

        if (onComplete != null && onComplete.Length > 0)
        {
            // Callbacks run in array order, and null entries are skipped.
            Array.ForEach(onComplete, act =>
            {
                if (act != null)
                    act();
            });
        }
    }

    /// <summary>
    /// Does nothing on this platform, whatever the force flag.
    /// </summary>
    public void Stop(bool force = true) { }
}
