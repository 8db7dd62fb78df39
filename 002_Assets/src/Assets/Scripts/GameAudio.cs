using System.Collections;
using System.Collections.Generic;
using Obrerix.Model;
using UnityEngine;

/// <summary>
/// The scenario's sounds: a looping song, sound effects and the long "complex" clips the
/// player can skip (<see cref="AudioObject"/>). Sounds are the scenario's audio clips, loaded
/// by id on first use or beforehand with <see cref="LoadSound"/>.
/// </summary>
public class GameAudio : MonoBehaviour
{
    private readonly Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
    private ScenarioModel scenario;
    private AudioSource song;
    private AudioSource effects;

    public string CurrentSong { get; private set; }

    public static GameAudio Create(Transform parent, ScenarioModel scenario)
    {
        var gameObject = new GameObject("GameAudio");
        gameObject.transform.parent = parent;
        var audio = gameObject.AddComponent<GameAudio>();
        audio.scenario = scenario;
        return audio;
    }

    // Unity streams a clip as its import settings say: streamed or not, it is loaded the same.
    public void LoadSound(string id, bool stream)
    {
        GetSound(id);
    }

    // A clip to be played, paused and resumed by the caller; null if there is no such sound.
    public AudioObject PlayComplex(string id)
    {
        var clip = GetSound(id);
        return clip != null ? AudioObject.Create(transform, clip, Volume) : null;
    }

    public void PlaySFX(string id)
    {
        var clip = GetSound(id);
        if (clip != null) {
            effects.PlayOneShot(clip, Volume);
        }
    }

    public IEnumerator PlaySFXAndWait(string id)
    {
        var clip = GetSound(id);
        if (clip != null) {
            effects.PlayOneShot(clip, Volume);
            yield return new WaitForSeconds(clip.length);
        }
    }

    public void PlaySong(string id)
    {
        var clip = GetSound(id);
        CurrentSong = clip != null ? id : null;
        song.Stop();
        song.clip = clip;
        if (clip != null) {
            song.volume = Volume;
            song.Play();
        }
    }

    public void StopSong()
    {
        CurrentSong = null;
        song.Stop();
    }

    public void UnloadAllSounds()
    {
        StopSong();
        sounds.Clear();
    }

    public void UnloadSound(string id)
    {
        if (id == CurrentSong) {
            StopSong();
        }
        sounds.Remove(id);
    }

    private static float Volume
    {
        get { return Global.Instance.SoundVolume; }
    }

    private void Awake()
    {
        song = gameObject.AddComponent<AudioSource>();
        song.loop = true;
        effects = gameObject.AddComponent<AudioSource>();
    }

    private AudioClip GetSound(string id)
    {
        AudioClip clip;
        if (!sounds.TryGetValue(id, out clip)) {
            clip = EngineLoader.LoadSound(scenario, id);
            if (clip == null) {
                Debug.Log("Sound not found: " + id);
                return null;
            }
            sounds[id] = clip;
        }
        return clip;
    }
}
