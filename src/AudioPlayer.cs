using System;
using UnityEngine;

/// <summary>
/// Plays one clip at a time on the AudioSource beside it and tells when that clip has ended.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public event EventHandler SongEnded;

    // Set by Game from the beatmap; TrackBeat times its beats by them.
    public float CurrentBPM { get; set; }
    public int CurrentBeatDivisor { get; set; }

    bool playing;

    public float CurrentTime
    {
        get { return audio.time; }
    }

    public void Preview(AudioClip clip)
    {
        audio.clip = clip;
        audio.Play();
        playing = true;
    }

    void Update()
    {
        // SongEnded fires once, in the first frame after the clip has stopped.
        if (playing && !audio.isPlaying)
        {
            playing = false;
            if (SongEnded != null)
            {
                SongEnded(this, EventArgs.Empty);
            }
        }
    }
}
