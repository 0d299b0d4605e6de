/*
 * Runs the song-select screen: a vertical column of song cards crossed by a horizontal row of
 * difficulty cards for the selected song, with both centred on one shared card. songEntries and
 * diffEntries are five-slot windows. Slot 2 is the selection, slots 1 and 3 hold the visible
 * neighbours, and slots 0 and 4 are filled only while a scroll runs. Update reads menu input only
 * while no child card is animating and scrolls with ScrollSongs or ScrollDiffs. On OK it hands the
 * chosen song to a GameLoader and waits for its audio before changing scene. Each scroll refreshes
 * the high-score text, and song scrolls also refresh the audio preview.
 */
using System;
using System.Linq;
using UnityEngine;

public class SongSelector : MonoBehaviour
{
    public GameObject SongEntry, GameLoader;
    public float EntryMarginTop = 5f, EntryMarginLeft = 5f;
    public float AnimationTime = 0.25f;
    public float DiffOpacity = 0.25f, SongOpacity = 0.25f;
    MapScanner mapScanner;
    AudioPlayer audioPlayer;
    /// <summary>
    /// Each song's Difficulties is a two-column table. Column 0 is the key passed to GetHighscore,
    /// GetDifficulty and the loader, and column 1 is the label shown on cards.
    /// </summary>
    MapScanner.SongEntry[] songs;
    ScalableGUIText highscoreText;

    int selectedSong, selectedDiff;
    SongEntry[] songEntries, diffEntries;
    bool isLoading;
    GameLoader loader;

    private enum Direction
    {
        SongUp,
        SongDown,
        DiffLeft,
        DiffRight,
    }

    // Use this for initialization
    void Start()
    {
        mapScanner = FindObjectOfType<MapScanner>();
        audioPlayer = FindObjectOfType<AudioPlayer>();
        highscoreText = GetComponentInChildren<ScalableGUIText>();

        // Start indexes songs[0], so the list must hold at least one song.
        songs = mapScanner.GetSongEntries();
        mapScanner.AudioClipLoaded += mapScanner_AudioClipLoaded;

        songEntries = new SongEntry[5];
        songEntries[0] = null;
        songEntries[1] = null;
        // Slot i sits at row 2 - i, so the selection is at row 0 and the next song is at row -1.
        // With the 500x250 card and a margin of 5, row -1 is offset (0,-255).
        songEntries[2] = CreateEntry(songs[0], 0, GetPosition(0, 0), 1f);
        songEntries[3] = songs.Length > 1 ? CreateEntry(songs[1], 0, GetPosition(0, -1), SongOpacity) : null;
        songEntries[4] = null;

        diffEntries = new SongEntry[5];
        diffEntries[0] = null;
        diffEntries[1] = null;
        // The centre card is shared by both windows, so scrolling either window moves it.
        diffEntries[2] = songEntries[2];
        diffEntries[3] = songs[0].Difficulties.GetLength(0) > 1 ? CreateEntry(songs[0], 1, GetPosition(1, 0), DiffOpacity) : null;
        diffEntries[4] = null;

        audioPlayer.Preview(mapScanner.GetAudioClip(songs[0]));

        UpdateHighscore();
    }

    void mapScanner_AudioClipLoaded(AudioClip clip, string reason)
    {
        // Only a load with the reason listed here starts a preview; any other reason is ignored.
        switch (reason)
        {
            case "":
                audioPlayer.Preview(clip);
                break;
        }
    }

    void Update()
    {
        MInput.Update();

        if (isLoading)
        {
            // While loading, input is ignored, and the scene changes once the loader's clip can
            // play.
            if (loader.AudioClip.isReadyToPlay)
            {
                Application.LoadLevel("CrossLayout");
            }
        }
        else
        {
            // Input waits until every card has stopped moving, so one scroll step finishes before
            // the next begins. The direction buttons use GetButton, so holding one repeats a step
            // after each animation ends.
            if (!IsAnimating)
            {
                if (MInput.GetButton("Menu Up"))
                {
                    if (selectedSong > 0)
                    {
                        ScrollSongs(Direction.SongUp);
                    }
                }
                else if (MInput.GetButton("Menu Down"))
                {
                    if (selectedSong < songs.Length - 1)
                    {
                        ScrollSongs(Direction.SongDown);
                    }
                }
                else if (MInput.GetButton("Menu Left"))
                {
                    if (selectedDiff > 0)
                    {
                        ScrollDiffs(Direction.DiffLeft);
                    }
                }
                else if (MInput.GetButton("Menu Right"))
                {
                    if (selectedDiff < songs[selectedSong].Difficulties.GetLength(0) - 1)
                    {
                        ScrollDiffs(Direction.DiffRight);
                    }
                }
                else if (MInput.GetButtonDown("Menu OK"))
                {
                    // Passes the difficulty key from column 0, not the displayed label.
                    StartSong(songs[selectedSong], songs[selectedSong].Difficulties[selectedDiff, 0]);
                }
                else if (MInput.GetButtonDown("Menu Exit"))
                {
                    Application.LoadLevel("Title");
                }
            }
        }
    }

    void ScrollSongs(Direction dir)
    {
        // diff is the number of slots each card moves: +1 when going to the previous song and -1
        // for the next.
        int diff = 0;

        switch (dir)
        {
            case Direction.SongUp:
                if (selectedSong - 2 >= 0)
                {
                    // The song two above enters invisible at row 2 so it can slide into slot 1
                    // while fading in.
                    songEntries[0] = CreateEntry(songs[selectedSong - 2], 0, GetPosition(0, 2), 0);
                }
                diff = 1;
                break;

            case Direction.SongDown:
                if (selectedSong + 2 <= songs.Length - 1)
                {
                    songEntries[4] = CreateEntry(songs[selectedSong + 2], 0, GetPosition(0, -2), 0);
                }
                diff = -1;
                break;

            default:
                throw new UnityException();
        }

        float[] opacities = new float[5] { 0f, SongOpacity, 1f, SongOpacity, 0f };

        for (int i = 0; i < 5; i++)
        {
            if (songEntries[i] != null)
            {
                // Each card fades to the opacity of the slot it moves into, opacities[i + diff].
                // The card leaving the window (slot 3 going up, slot 1 going down) fades to 0 and
                // is destroyed on arrival. Slots that would index outside opacities are always
                // null at this point.
                MoveEntry(songEntries[i], dir, opacities[i + diff], (diff == -1 && i == 1) || (diff == 1 && i == 3));
            }
        }

        if (diffEntries[1] != null)
        {
            // The side difficulty cards of the song being left move with the column, fade out and
            // are destroyed.
            MoveEntry(diffEntries[1], dir, 0, true);
        }

        if (diffEntries[3] != null)
        {
            MoveEntry(diffEntries[3], dir, 0, true);
        }



        // selectedSong still names the song being left here, and its centre card goes back to
        // showing that song's first difficulty, since selectedDiff returns to 0.
        songEntries[2].Difficulty = songs[selectedSong].Difficulties[0, 1];

        switch (dir)
        {
            case Direction.SongUp:
                // Shifting toward higher slots leaves slot 0's card also in slot 1; that duplicate
                // is cleared below.
                for (int i = 4; i > 0; i--)
                {
                    songEntries[i] = songEntries[i - 1];
                }
                selectedSong--;
                break;

            case Direction.SongDown:
                for (int i = 0; i < 4; i++)
                {
                    songEntries[i] = songEntries[i + 1];
                }
                selectedSong++;
                break;
        }

        diffEntries = new SongEntry[5];
        diffEntries[0] = null;
        diffEntries[1] = null;
        diffEntries[2] = songEntries[2];
        // The new song's second difficulty appears invisible one row away and slides in with the
        // column. Going up it starts at (505,255) and lands at (505,0).
        diffEntries[3] = songs[selectedSong].Difficulties.GetLength(0) > 1 ? CreateEntry(songs[selectedSong], 1, GetPosition(1, diff), 0) : null;
        diffEntries[4] = null;

        if (diffEntries[3] != null)
        {
            MoveEntry(diffEntries[3], dir, DiffOpacity, false);
        }

        // After the shift, one end slot holds a card already set to be destroyed and the other
        // holds a duplicate, so both are dropped to leave three visible cards.
        songEntries[4] = null;
        songEntries[0] = null;

        selectedDiff = 0;

        audioPlayer.Preview(mapScanner.GetAudioClip(songs[selectedSong]));

        UpdateHighscore();
    }

    void ScrollDiffs(Direction dir)
    {
        // This follows the ScrollSongs scheme along the row, where slot i sits at column i - 2 and
        // diff is +1 for left and -1 for right.
        int diff = 0;

        switch (dir)
        {
            case Direction.DiffLeft:
                if (selectedDiff - 2 >= 0)
                {
                    diffEntries[0] = CreateEntry(songs[selectedSong], selectedDiff - 2, GetPosition(-2, 0), 0);
                }
                diff = 1;
                break;

            case Direction.DiffRight:
                if (selectedDiff + 2 <= songs[selectedSong].Difficulties.GetLength(0) - 1)
                {
                    diffEntries[4] = CreateEntry(songs[selectedSong], selectedDiff + 2, GetPosition(2, 0), 0);
                }
                diff = -1;
                break;

            default:
                throw new UnityException();
        }

        float[] opacities = new float[5] { 0f, DiffOpacity, 1f, DiffOpacity, 0f };

        for (int i = 0; i < 5; i++)
        {
            if (diffEntries[i] != null)
            {
                // The card leaving the row fades out and is destroyed, and the others take the
                // opacity of their new slot.
                MoveEntry(diffEntries[i], dir, opacities[i + diff], (diff == -1 && i == 1) || (diff == 1 && i == 3));
            }
        }

        switch (dir)
        {
            case Direction.DiffLeft:
                for (int i = 4; i > 0; i--)
                {
                    diffEntries[i] = diffEntries[i - 1];
                }
                selectedDiff--;
                break;

            case Direction.DiffRight:
                for (int i = 0; i < 4; i++)
                {
                    diffEntries[i] = diffEntries[i + 1];
                }
                selectedDiff++;
                break;
        }

        diffEntries[4] = null;
        diffEntries[0] = null;

        // Points the column's centre at the newly selected difficulty card, so the next song
        // scroll moves and relabels it.
        songEntries[2] = diffEntries[2];

        UpdateHighscore();
    }

    void UpdateHighscore()
    {
        // The score is looked up by the song and the column-0 key of the current difficulty.
        highscoreText.guiText.text = String.Format("Score: {0}", mapScanner.GetHighscore(songs[selectedSong], songs[selectedSong].Difficulties[selectedDiff, 0]));
    }

    void MoveEntry(SongEntry entry, Direction dir, float opacity, bool destroy)
    {
        // The step size comes from the prefab's component, which always reports 500 by 250.
        Vector2 size = SongEntry.GetComponent<SongEntry>().Size;

        switch (dir)
        {
            case Direction.SongUp:
                // One step is a card plus its margin, which is 255 pixels vertically or 505
                // horizontally with the defaults. SongUp moves cards toward negative y, which
                // matches slot i sitting at row 2 - i.
                entry.Animate(entry.PixelOffset - new Vector2(0, size.y + EntryMarginTop), AnimationTime, opacity, destroy);
                break;

            case Direction.SongDown:
                entry.Animate(entry.PixelOffset + new Vector2(0, size.y + EntryMarginTop), AnimationTime, opacity, destroy);
                break;

            case Direction.DiffLeft:
                entry.Animate(entry.PixelOffset + new Vector2(size.x + EntryMarginLeft, 0), AnimationTime, opacity, destroy);
                break;

            case Direction.DiffRight:
                entry.Animate(entry.PixelOffset - new Vector2(size.x + EntryMarginLeft, 0), AnimationTime, opacity, destroy);
                break;
        }
    }

    Vector2 GetPosition(int x, int y)
    {
        Vector2 size = SongEntry.GetComponent<SongEntry>().Size;

        // Converts grid cells to pixels; for example, (1,-1) gives (505,-255) with the defaults.
        return new Vector2(x * (size.x + EntryMarginLeft), y * (size.y + EntryMarginTop));
    }

    SongEntry CreateEntry(MapScanner.SongEntry entry, int diffIndex, Vector2 position, float opacity)
    {
        GameObject newEntry = (GameObject)Instantiate(SongEntry);
        // Parenting the card under this object lets IsAnimating find it. Placement is done through
        // PixelOffset, so the transform stays at zero.
        newEntry.transform.parent = transform;
        newEntry.transform.localPosition = Vector2.zero;

        SongEntry comp = newEntry.GetComponent<SongEntry>();
        comp.PixelOffset = position;
        comp.Opacity = opacity;
        comp.Artist = entry.Artist;
        comp.Title = entry.Title;
        comp.Difficulty = entry.Difficulties[diffIndex, 1];

        return comp;
    }

    void StartSong(MapScanner.SongEntry song, string diff)
    {
        GameObject newLoader = (GameObject)Instantiate(GameLoader);
        loader = newLoader.GetComponent<GameLoader>();
        loader.AudioClip = mapScanner.GetAudioClip(song);
        loader.BeatmapScript = mapScanner.GetDifficulty(song, diff);
        loader.SongID = song.ID;
        loader.DiffName = diff;
        loader.Song = song;

        // From now on Update only polls the loader's clip.
        isLoading = true;
    }

    bool IsAnimating
    {
        get
        {
            // This is true if any child card is still mid-animation.
            return GetComponentsInChildren<SongEntry>().Aggregate(false, (agg, curr) => agg || curr.IsAnimating);
        }
    }
}
