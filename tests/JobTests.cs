/*
 * Checks the example end to end: through Program.Do and Show as a player would, and through the
 * scanners and GUI components directly. Every test starts by emptying the global engine with
 * Clear, usually through StartTitle, which also removes saved highscores and loads the title.
 * Helpers such as Centre, Playing and PressAt read the live scene or step frames up to an audio
 * time. The class is also a click listener, so the click test can pass itself and record the
 * sender.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The only listener state is clicked, which stays null until a click reaches the texture.
/// </summary>
public class JobTests : ClickableGUITexture.OnClickListener
{
    GameObject clicked;

    void ClickableGUITexture.OnClickListener.OnClick(GameObject sender)
    {
        clicked = sender;
    }

    /// <summary>
    /// Every GameObject has a Transform, so this marks every object in the scene, kept ones
    /// included, and the step removes them at the end of the frame. Prefabs are already out of the
    /// scene and are not found.
    /// </summary>
    static void Clear()
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            Object.Destroy(t.gameObject);
        }
        Engine.Step();
    }

    // Empties the engine, then loads the example's title on its sample songs with no highscores yet.
    static MapScanner.SongEntry[] StartTitle(bool internalSongs)
    {
        Clear();
        // The relative paths "Assets/Music/" and "Assets/highscores" then resolve inside the test
        // output folder.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // File.Delete does nothing when the file is absent, so a fresh checkout works too.
        File.Delete("Assets/highscores");
        Program.Register(internalSongs);
        Application.LoadLevel("Title");
        // The first step builds Title at the end of the frame. The second runs its Start methods,
        // so the scanner has read its songs before GetSongEntries.
        Engine.Step();
        Engine.Step();
        return Object.FindObjectOfType<MapScanner>().GetSongEntries();
    }

    static AudioClip Playing()
    {
        // The first AudioSource in creation order is the current scene's player, because Player is
        // built first in every scene.
        return Object.FindObjectOfType<AudioSource>().clip;
    }

    static string Centre(string name)
    {
        // Single throws unless exactly one text with that name is fully opaque, that is, one card
        // has settled.
        return Object.FindObjectsOfType<GUIText>().Single(o => o.name == name && o.color.a == 1f).text;
    }

    static bool Animating()
    {
        return Object.FindObjectsOfType<SongEntry>().Any(o => o.IsAnimating);
    }

    [Fact]
    public void TitlePlaysRandomSongsUntilAKey()
    {
        MapScanner.SongEntry[] songs = StartTitle(false);
        AudioSource source = Object.FindObjectOfType<AudioSource>();
        // The stub names a clip after its file without the extension, so ".wav" is added to match
        // AudioFile.
        MapScanner.SongEntry song = songs.Single(o => o.AudioFile == source.clip.name + ".wav");
        Assert.Contains(string.Format("\"Now playing: {0} - {1}\"", song.Artist, song.Title), Program.Show());

        Program.Do("wait 1");
        Program.Do("Menu Special");
        // Time is still 0 because the AudioSource was made before Title and had already had its
        // Update in the frame of the press.
        Assert.Equal(0f, source.time);
        // Waiting past the clip's end lets the title start another song, which has then played
        // less than 0.2 s.
        Program.Do("wait " + (source.clip.length + 0.1f));
        Assert.True(source.isPlaying && source.time < 0.2f);

        Program.Do("Menu OK");
        Assert.Equal("SongSelect", Application.loadedLevelName);
        // The first Exit returns from the song select to Title. The second, on Title, quits, which
        // leaves the level name at Title and sets HasQuit.
        Program.Do("Menu Exit");
        Program.Do("Menu Exit");
        Assert.Equal("Title", Application.loadedLevelName);
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void SongSelectSlidesOnlyWhenAMoveIsPossible()
    {
        MapScanner.SongEntry[] songs = StartTitle(false);
        // FindIndex is used because the disk order of songs is not fixed. The highscore goes to
        // that song's second difficulty, so the select can later show it.
        int three = Array.FindIndex(songs, o => o.Difficulties.GetLength(0) == 3);
        Object.FindObjectOfType<MapScanner>().SetHighscore(songs[three], songs[three].Difficulties[1, 0], 1234);
        Program.Do("Menu OK");

        // The select starts on songs[0], so Up has nowhere to go and nothing slides.
        Program.Do("Menu Up");
        Assert.False(Animating());
        Program.Do("Menu Down");
        // The second Down comes while the first slide is still running. The test then expects the
        // card to settle on songs[1].
        Program.Do("Menu Down");
        Program.Do("wait 0.1");
        // 0.1 s into the slide, at least one text is part-way faded.
        Assert.Contains(Object.FindObjectsOfType<GUIText>(), o => o.color.a > 0.25f && o.color.a < 1f);
        Program.Do("wait 0.2");
        Assert.Equal(songs[1].Title, Centre("TitleText"));
        Assert.Equal(songs[1].AudioFile, Playing().name + ".wav");

        // A positive vertical axis of 0.6 moves one song down, like Down, to songs[2], the last
        // song, where a further Down cannot slide.
        Program.Do("Menu Vertical=0.6");
        Program.Do("wait 0.3");
        Assert.Equal(songs[2].Title, Centre("TitleText"));
        Program.Do("Menu Down");
        Assert.False(Animating());

        // Walks back up from songs[2] to the three-difficulty song, waiting 0.3 s for each slide.
        // When that song is songs[2], the loop does not run.
        for (int i = 2; i > three; i--)
        {
            Program.Do("Menu Up");
            Program.Do("wait 0.3");
        }
        // Right moves to the second difficulty, whose name and stored 1234 are then centred.
        Program.Do("Menu Right");
        Program.Do("wait 0.3");
        Assert.Equal(songs[three].Difficulties[1, 1], Centre("DiffText"));
        Assert.Equal("Score: 1234", Centre("ScoreText"));

        Program.Do("Menu Exit");
        Assert.Equal("Title", Application.loadedLevelName);
    }

    // Runs frames until the next one reaches the given audio time, then presses the beat's button in it.
    static void PressAt(TrackBeat beat, float time)
    {
        // Stops one frame short of the target. For a target of 1.00 s, stepping ends near 0.98,
        // and the press frame brings the clip to 1.00, because the AudioSource updates before the
        // Tracks. The 0.001 absorbs float rounding in the summed frame times.
        while (Object.FindObjectOfType<AudioSource>().time + Time.deltaTime < time - 0.001f)
        {
            Engine.Step();
        }
        Program.Do(beat.Track.Button);
    }

    [Fact]
    public void PlayedSongJudgesHitsAndSavesItsScore()
    {
        MapScanner.SongEntry[] songs = StartTitle(false);
        Program.Do("Menu OK");
        // The first OK opens the song select. The second picks songs[0] with its first difficulty.
        Program.Do("Menu OK");
        GameLoader loader = Object.FindObjectOfType<GameLoader>();
        Assert.Equal(Object.FindObjectOfType<MapScanner>().GetDifficulty(songs[0], songs[0].Difficulties[0, 0]), loader.BeatmapScript);
        // One more empty step finds the game scene built, with the same GameLoader object
        // surviving the load.
        Program.Do("");
        Assert.Equal("CrossLayout", Application.loadedLevelName);
        Assert.Same(loader, Object.FindObjectOfType<GameLoader>());

        TrackBeat[] beats = Object.FindObjectsOfType<TrackBeat>().OrderBy(o => o.Timepoint).ToArray();
        // Every line with a colon is a beat except the BPM and Divisor lines, hence the minus 2.
        Assert.Equal(loader.BeatmapScript.Split('\n').Count(o => o.Contains(':')) - 2, beats.Length);
        PressAt(beats[0], beats[0].Timepoint);
        Assert.Equal("Perfect", Object.FindObjectOfType<HitAnouncer>().guiText.text);
        // With Game's zones, a press on time scores Perfect, 300 points. A press 0.15 s late is
        // past Good (0.1) but within Okay (0.2), worth 50, for 350 in all.
        PressAt(beats[1], beats[1].Timepoint + 0.15f);
        Assert.Equal("Okay", Object.FindObjectOfType<HitAnouncer>().guiText.text);
        // At 0.5 s early, the press is outside the 0.4 s miss zone, so neither score nor misses
        // change.
        PressAt(beats[2], beats[2].Timepoint - 0.5f);
        Assert.Equal("Score: 350 Misses: 0", Object.FindObjectOfType<ScoreSystem>().guiText.text);
        // At 0.25 s late, the press is past Okay but within Miss, so it counts one miss and adds
        // no points.
        PressAt(beats[2], beats[2].Timepoint + 0.25f);
        Assert.Equal("Score: 350 Misses: 1", Object.FindObjectOfType<ScoreSystem>().guiText.text);

        // Running the whole clip length ends the song, which saves the highscore, destroys the
        // kept loader and returns to the song select.
        Program.Do("wait " + loader.AudioClip.length);
        Assert.Equal("SongSelect", Application.loadedLevelName);
        Assert.Equal("Score: 350", Centre("ScoreText"));
        Assert.Null(Object.FindObjectOfType<GameLoader>());
    }

    [Fact]
    public void RequestedClipIsPreviewedOnTitleAndSelect()
    {
        MapScanner.SongEntry[] songs = StartTitle(true);
        MapScanner scanner = Object.FindObjectOfType<MapScanner>();
        // With internal songs, requesting a clip starts it playing at once, both on the title and
        // in the select.
        scanner.RequestAudioClip(songs[2]);
        Assert.Same(scanner.GetAudioClip(songs[2]), Playing());
        Program.Do("Menu OK");
        scanner.RequestAudioClip(songs[1]);
        Assert.Same(scanner.GetAudioClip(songs[1]), Playing());
    }

    [Fact]
    public void OnlyTheFirstMapScannerSurvives()
    {
        StartTitle(false);
        MapScanner first = Object.FindObjectOfType<MapScanner>();
        Program.Do("Menu OK");
        // Returning to Title builds another MapScanner. Afterwards only the first one is left.
        Program.Do("Menu Exit");
        Assert.Same(first, Object.FindObjectsOfType<MapScanner>().Single());
    }

    [Fact]
    public void ExternalScannerReadsSongsCachesClipsAndKeepsHighscores()
    {
        Clear();
        // Song a tests parsing: a comment line, a title containing a colon, a line without a
        // colon, a later section repeating Artist, and CRLF line endings. Song b is a copy with an
        // extra Metadata section appended that sets the title to Other, so ordering by title puts
        // a at index 1.
        string song = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Assets", "Music", "a");
        Directory.CreateDirectory(song);
        File.WriteAllText(Path.Combine(song, "meta.txt"), "// test\n[Metadata]\nArtist:Someone\nTitle:Tune:extra\nBad line\nAudiofile:a.wav\n[Other]\nArtist:Nobody\n[Difficulties]\neasy:Easy\n".Replace("\n", "\r\n"));
        File.WriteAllText(Path.Combine(song, "easy.txt"), "BPM:120");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets/Music/second/second.wav"), Path.Combine(song, "a.wav"));
        Directory.CreateDirectory(Path.Combine(song, "../b"));
        File.Copy(Path.Combine(song, "meta.txt"), Path.Combine(song, "../b/meta.txt"));
        File.Copy(Path.Combine(song, "a.wav"), Path.Combine(song, "../b/a.wav"));
        File.AppendAllText(Path.Combine(song, "../b/meta.txt"), "[Metadata]\nTitle:Other\n");
        // From here, the scanner's relative Assets path leads into the temporary tree.
        Environment.CurrentDirectory = Path.Combine(song, "../../..");

        ExternalMapScanner scanner = new GameObject("MapScanner").AddComponent<ExternalMapScanner>();
        // A cache of one clip, so loading songs[0]'s clip evicts a's, and the next request for a
        // gives a new object.
        scanner.NormalCacheSize = 1;
        Engine.Step();
        MapScanner.SongEntry[] songs = scanner.GetSongEntries().OrderBy(o => o.Title).ToArray();
        MapScanner.SongEntry entry = songs[1];
        Assert.Equal(new[] { "Someone", "Tune:extra", "a.wav" }, new[] { entry.Artist, entry.Title, entry.AudioFile });
        Assert.Equal(new[,] { { "easy", "Easy" } }, entry.Difficulties);
        Assert.Equal("BPM:120", scanner.GetDifficulty(entry, "easy"));

        AudioClip clip = scanner.GetAudioClip(entry);
        // The length comes from the stub's WAV reading: the data chunk size divided by the byte
        // rate.
        Assert.Equal(4f, clip.length);
        Assert.Same(clip, scanner.GetAudioClip(entry));
        scanner.GetAudioClip(songs[0]);
        Assert.NotSame(clip, scanner.GetAudioClip(entry));

        // SetHighscore is true only for a new best: 100 and then 200 replace the old score, while
        // 50 does not. The file ends with one line for each song and difficulty saved, here two.
        Assert.True(scanner.SetHighscore(entry, "easy", 100));
        Assert.True(scanner.SetHighscore(songs[0], "easy", 70));
        Assert.False(scanner.SetHighscore(entry, "easy", 50));
        Assert.True(scanner.SetHighscore(entry, "easy", 200));
        Assert.Equal(200, scanner.GetHighscore(entry, "easy"));
        Assert.Equal(0, scanner.GetHighscore(entry, "hard"));
        Assert.Equal(2, File.ReadAllLines("Assets/highscores").Length);
    }

    [Fact]
    public void InternalScannerServesItsArrays()
    {
        Clear();
        InternalMapScanner scanner = new GameObject("MapScanner").AddComponent<InternalMapScanner>();
        scanner.Artists = new[] { "A", "B", "C" };
        scanner.Titles = new[] { "X", "Y", "Z" };
        // A trailing name without an index, such as odd, adds no difficulty.
        scanner.DifficultyNames = new[] { "Easy:0:Hard:1", "Normal:2:odd" };
        scanner.Difficulties = new[] { new TextAsset("e"), new TextAsset("h"), new TextAsset("n") };
        scanner.Limit = 2;

        MapScanner.SongEntry[] songs = scanner.GetSongEntries();
        Assert.Equal(new[] { "B", "Y" }, new[] { songs[1].Artist, songs[1].Title });
        Assert.Equal(new[,] { { "0", "Easy" }, { "1", "Hard" } }, songs[0].Difficulties);
        Assert.Equal(new[,] { { "2", "Normal" } }, songs[1].Difficulties);
        Assert.Equal("h", scanner.GetDifficulty(songs[0], "1"));

        // Highscores are kept per song even for a difficulty name the song does not have, and
        // another song still gets 0 for it.
        Assert.True(scanner.SetHighscore(songs[1], "9", 10));
        Assert.False(scanner.SetHighscore(songs[1], "9", 5));
        Assert.Equal(10, scanner.GetHighscore(songs[1], "9"));
        Assert.Equal(0, scanner.GetHighscore(songs[0], "9"));
    }

    [Fact]
    public void GuiTextsFitAndScaleWithTheScreen()
    {
        Clear();
        // A screen twice the 600 height doubles the scalable values: font 20 becomes 40, offset
        // (10, 5) becomes (20, 10) and inset (1, 2, 30, 40) becomes (2, 4, 60, 80). Screen is
        // static, so finally restores it for the other tests.
        Screen.height = 1200;
        try
        {
            FittingGUIText[] fits = new[] { true, false }.Select(dotting =>
            {
                GameObject text = new GameObject("Text");
                text.AddComponent<GUIText>();
                ScalableGUIText scalable = text.AddComponent<ScalableGUIText>();
                scalable.FontSize = 20;
                scalable.PixelOffset = new Vector2(10, 5);
                FittingGUIText fit = text.AddComponent<FittingGUIText>();
                fit.DottingOut = dotting;
                fit.FittingSize = new Vector2(100, 45);
                fit.Text = "Hi there you all, friends";
                return fit;
            }).ToArray();
            GameObject texture = new GameObject("Texture");
            texture.AddComponent<GUITexture>();
            texture.AddComponent<ScalableGUITexture>().PixelInset = new Rect(1, 2, 30, 40);
            Engine.Step();

            Assert.Equal("Hi ther...", fits[0].guiText.text);
            Assert.Equal("Hi there" + Environment.NewLine + "you all,", fits[1].guiText.text);
            Assert.Equal(40, fits[0].guiText.fontSize);
            Assert.Equal(new Vector2(20, 10), fits[0].guiText.pixelOffset);
            Assert.Equal(new Rect(2, 4, 60, 80), texture.GetComponent<GUITexture>().pixelInset);

            foreach (FittingGUIText fit in fits)
            {
                // With no room at all, the dotted text keeps only the dots and the wrapped text is
                // empty.
                fit.FittingSize = Vector2.zero;
                fit.Text = "Hi";
            }
            Engine.Step();
            Assert.Equal("...", fits[0].guiText.text);
            Assert.Equal("", fits[1].guiText.text);
        }
        finally
        {
            Screen.height = 600;
        }
    }

    [Fact]
    public void ClickInsideTextureReachesItsListener()
    {
        Clear();
        GameObject button = new GameObject("Button");
        button.AddComponent<GUITexture>().pixelInset = new Rect(100, 100, 50, 50);
        button.AddComponent<ClickableGUITexture>().Listener = this;
        // The click is in GUI coordinates, from the top left, while the inset counts from the
        // bottom left. On the 600 high screen, y 120 is 480 from the bottom, outside 100 to 150,
        // and y 470 is 130, inside.
        Engine.Click(new Vector2(120, 120));
        Engine.Step();
        Assert.Null(clicked);
        Engine.Click(new Vector2(120, 470));
        Engine.Step();
        Assert.Same(button, clicked);
    }
}
