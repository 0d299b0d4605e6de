using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the GameLoader's song: one TrackBeat per beatmap line under its Track, then the highscore
/// and the song select when the song ends.
/// </summary>
public class Game : MonoBehaviour
{
    // Seconds between a press and its beat's timepoint.
    public float PerfectZone = 0.05f, GoodZone = 0.1f, OkayZone = 0.2f, MissZone = 0.4f;
    public int PerfectPoints = 300, GoodPoints = 100, OkayPoints = 50;
    public ScoreSystem ScoreSystem;
    public Track[] Tracks;
    public GameObject TrackBeat;

    AudioPlayer audioPlayer;
    GameLoader loader;

    void Start()
    {
        audioPlayer = FindObjectOfType<AudioPlayer>();
        loader = FindObjectOfType<GameLoader>();

        foreach (Track track in Tracks)
        {
            track.Game = this;
        }

        // "BPM:<n>" and "Divisor:<n>" set the timing, and each other line "<seconds>:<track index>" is a beat.
        foreach (string line in loader.BeatmapScript.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = line.Split(':');
            switch (pair[0])
            {
                case "BPM": audioPlayer.CurrentBPM = float.Parse(pair[1], CultureInfo.InvariantCulture); break;
                case "Divisor": audioPlayer.CurrentBeatDivisor = int.Parse(pair[1]); break;
                default:
                    TrackBeat beat = ((GameObject)Instantiate(TrackBeat)).GetComponent<TrackBeat>();
                    beat.Timepoint = float.Parse(pair[0], CultureInfo.InvariantCulture);
                    beat.Track = Tracks[int.Parse(pair[1])];
                    beat.transform.parent = beat.Track.transform;
                    break;
            }
        }

        audioPlayer.SongEnded += audioPlayer_SongEnded;
        audioPlayer.Preview(loader.AudioClip);
    }

    void audioPlayer_SongEnded(object sender, EventArgs e)
    {
        FindObjectOfType<MapScanner>().SetHighscore(loader.Song, loader.DiffName, ScoreSystem.Score);
        Destroy(loader.gameObject);
        Application.LoadLevel("SongSelect");
    }
}
