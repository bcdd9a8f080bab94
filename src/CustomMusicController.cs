/*
 * Plays the game's music, sound effects and voice lines, and keeps the music and effects mute
 * settings (saved in PlayerPrefs, so they survive restarts). One instance lives across scenes;
 * scripts reach it through the static instance. Voice lines go through their own source, so a new
 * line cuts the previous one instead of overlapping it. Gameplay scripts that play clips on their
 * own AudioSource read MuteSFX and VOLUME_SFX.
 */
using System.Collections;
using UnityEngine;

public class CustomMusicController : MonoBehaviour
{
    const string MUTE_MUSIC = "MuteMusic";
    const string MUTE_SFX = "MuteSFX";

    static CustomMusicController current;

    /// <summary>The live controller, or null (a destroyed one compares equal to null).</summary>
    public static CustomMusicController instance
    {
        get { return current != null ? current : null; }
    }

    /// <summary>Volume of the sound effects.</summary>
    public static float VOLUME_SFX = 1f;

    public static bool MuteMusic
    {
        get { return PlayerPrefs.HasKey(MUTE_MUSIC) && PlayerPrefs.GetInt(MUTE_MUSIC) == 1; }
    }

    public static bool MuteSFX
    {
        get { return PlayerPrefs.HasKey(MUTE_SFX) && PlayerPrefs.GetInt(MUTE_SFX) == 1; }
    }

    public AudioSource musicSource;
    /// <summary>2D effects (UI sounds).</summary>
    public AudioSource sfxSource;
    /// <summary>Effects heard from a point in the world; moved there for each clip.</summary>
    public AudioSource sfx3DSource;
    public AudioSource voiceSource;

    void Awake()
    {
        if (current != null && current != this)
        {
            Destroy(gameObject);
            return;
        }
        current = this;
        DontDestroyOnLoad(gameObject);
        musicSource = SourceOrNew(musicSource);
        sfxSource = SourceOrNew(sfxSource);
        sfx3DSource = SourceOrNew(sfx3DSource);
        voiceSource = SourceOrNew(voiceSource);
        ApplyMute();
        // The music source's clip (set in the scene) loops for the whole session.
        if (musicSource.clip != null && !musicSource.isPlaying)
        {
            musicSource.loop = true;
            musicSource.Play();
        }
    }

    void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }

    /// <summary>A source the scene did not assign is added on this object.</summary>
    AudioSource SourceOrNew(AudioSource source)
    {
        return source != null ? source : gameObject.AddComponent<AudioSource>();
    }

    void ApplyMute()
    {
        musicSource.mute = MuteMusic;
        sfxSource.mute = MuteSFX;
        sfx3DSource.mute = MuteSFX;
        voiceSource.mute = MuteSFX;
    }

    public void ToggleMuteMusic()
    {
        PlayerPrefs.SetInt(MUTE_MUSIC, MuteMusic ? 0 : 1);
        PlayerPrefs.Save();
        ApplyMute();
    }

    public void ToggleMuteSFX()
    {
        PlayerPrefs.SetInt(MUTE_SFX, MuteSFX ? 0 : 1);
        PlayerPrefs.Save();
        ApplyMute();
    }

    /// <summary>Plays the clip at path (inside Resources) as a 2D effect after delay seconds.</summary>
    public void PlaySFX(string path, float delay, float volume)
    {
        PlaySFX(Resources.Load<AudioClip>(path), delay, volume);
    }

    public void PlaySFX(AudioClip clip, float delay, float volume)
    {
        if (clip == null || MuteSFX)
        {
            return;
        }
        StartCoroutine(Play_Coroutine(sfxSource, clip, Vector3.zero, false, delay, volume));
    }

    /// <summary>
    /// Plays the clip at position after delay seconds; isVoice sends it to the voice source,
    /// where it replaces the line being spoken.
    /// </summary>
    public void Play3DSFX(AudioClip clip, Vector3 position, float delay = 0f, bool isVoice = false, float volume = 1f)
    {
        if (clip == null || MuteSFX)
        {
            return;
        }
        StartCoroutine(Play_Coroutine(isVoice ? voiceSource : sfx3DSource, clip, position, true, delay, volume));
    }

    IEnumerator Play_Coroutine(AudioSource source, AudioClip clip, Vector3 position, bool placed, float delay, float volume)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (placed)
        {
            source.transform.position = position;
        }
        if (source == voiceSource)
        {
            source.Stop();
            source.clip = clip;
            source.volume = volume;
            source.Play();
        }
        else
        {
            source.PlayOneShot(clip, volume);
        }
    }
}
