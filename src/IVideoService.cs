/*
 * Plays named videos with an optional skip and completion callbacks, and can stop them.
 */
using System;

public interface IVideoService
{
    void Initialize();

    void PlayVideo(string name, bool allowSkip, params Action[] onComplete);

    void Stop(bool force = true);
}
