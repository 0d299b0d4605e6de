using UnityEngine;

/// <summary>
/// Carries the chosen song and difficulty from the song select into the game scene.
/// </summary>
public class GameLoader : MonoBehaviour
{
    public AudioClip AudioClip;
    public string BeatmapScript;
    public int SongID;
    public string DiffName;
    public MapScanner.SongEntry Song;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
