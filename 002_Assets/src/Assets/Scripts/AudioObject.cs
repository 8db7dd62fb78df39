using UnityEngine;

/// <summary>
/// One playing of a clip that can be paused and resumed. It counts its own playing time
/// (<see cref="Update"/> once a frame while it plays), so it ends after the clip's length.
/// </summary>
public class AudioObject
{
    private AudioSource source;
    private float time;
    private bool playing;

    public bool IsFinished
    {
        get { return time >= source.clip.length; }
    }

    public static AudioObject Create(Transform parent, AudioClip clip, float volume)
    {
        var gameObject = new GameObject("AudioObject");
        gameObject.transform.parent = parent;
        var audio = new AudioObject { source = gameObject.AddComponent<AudioSource>() };
        audio.source.clip = clip;
        audio.source.volume = volume;
        return audio;
    }

    public void Destroy()
    {
        playing = false;
        Object.Destroy(source.gameObject);
    }

    public void Pause()
    {
        playing = false;
        source.Pause();
    }

    public void Resume()
    {
        playing = true;
        source.Play();
    }

    public void Start()
    {
        time = 0;
        playing = true;
        source.Play();
    }

    public void Update()
    {
        if (playing) {
            time += Time.deltaTime;
        }
    }
}
