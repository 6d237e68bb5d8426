using UnityEngine;

/// <summary>
/// Plays the music on its own AudioSource at the asked volume times GameSettings.MusicVolume.
/// </summary>
public class AudioManager : BaseManager<AudioManager>
{
    private AudioSource _music;
    private float _volume = 1f;
    private float _musicVolume;
    private float _fade = 1f;
    private float _fadeTime;

    protected override void Initialize()
    {
        base.Initialize();
        _music = gameObject.AddComponent<AudioSource>();
        _musicVolume = GameSettings.MusicVolume;
        GameSettings.MusicVolumeChanged += OnMusicVolumeChanged;
    }

    /// <summary>
    /// A new clip starts silent and fades in over fadeTime seconds; the clip already playing goes
    /// on and only takes the new volume.
    /// </summary>
    public static void PlayMusic(AudioClip clip, bool loop, float volume, float fadeTime)
    {
        var manager = Instance;
        manager._volume = volume;
        if (manager._music.clip != clip || !manager._music.isPlaying)
        {
            manager._music.clip = clip;
            manager._music.loop = loop;
            manager._fade = 0f;
            manager._fadeTime = fadeTime;
            manager._music.Play();
        }
        manager.ApplyVolume();
    }

    void Update()
    {
        if (_fade < 1f)
        {
            _fade = Mathf.MoveTowards(_fade, 1f, Time.deltaTime / _fadeTime);
            ApplyVolume();
        }
    }

    void OnDestroy()
    {
        GameSettings.MusicVolumeChanged -= OnMusicVolumeChanged;
    }

    private void OnMusicVolumeChanged(float value)
    {
        _musicVolume = value;
        ApplyVolume();
    }

    private void ApplyVolume()
    {
        _music.volume = _volume * _musicVolume * _fade;
    }
}
