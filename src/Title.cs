/*
 * Runs the title screen: it previews a randomly chosen song and shows its artist and title. It
 * picks another song when one ends or when Menu Special is pressed. Menu Exit quits, and any other
 * key opens song selection.
 */
using System;
using UnityEngine;

public class Title : MonoBehaviour
{
    AudioPlayer audioPlayer;
    MapScanner mapScanner;
    MapScanner.SongEntry[] songs;
    ScalableGUIText nowPlayingText;

    // Use this for initialization
    void Start()
    {
        audioPlayer = FindObjectOfType<AudioPlayer>();
        mapScanner = FindObjectOfType<MapScanner>();
        // The first text found in the scene serves as the now-playing label.
        nowPlayingText = FindObjectOfType<ScalableGUIText>();

        audioPlayer.SongEnded += audioPlayer_SongEnded;
        songs = mapScanner.GetSongEntries();

        mapScanner.AudioClipLoaded += mapScanner_AudioClipLoaded;

        Screen.showCursor = false;

        PlayRandomSong();
    }

    /// <summary>
    /// Every loaded clip is previewed, whatever its reason.
    /// </summary>
    void mapScanner_AudioClipLoaded(AudioClip clip, string reason = "")
    {
        audioPlayer.Preview(clip);
    }

    void PlayRandomSong()
    {
        // The integer Range excludes its upper bound, so the index runs from 0 to Length - 1.
        MapScanner.SongEntry song = songs[UnityEngine.Random.Range(0, songs.Length)];
        audioPlayer.Preview(mapScanner.GetAudioClip(song));
        nowPlayingText.guiText.text = String.Format("Now playing: {0} - {1}", song.Artist, song.Title);
    }

    void audioPlayer_SongEnded(object sender, EventArgs e)
    {
        PlayRandomSong();
    }

    // Update is called once per frame
    void Update()
    {
        // Exit is checked before anyKeyDown, so that key quits instead of also opening song
        // selection.
        if (MInput.GetButtonDown("Menu Exit"))
        {
            Application.Quit();
        }
        else if (MInput.GetButtonDown("Menu Special"))
        {
            PlayRandomSong();
        }
        else if (Input.anyKeyDown)
        {
            Application.LoadLevel("SongSelect");
        }
    }
}
