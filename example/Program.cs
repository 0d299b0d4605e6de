using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the host's part: builds the scenes Title, SongSelect and CrossLayout in code, loads the title
/// and runs one step a line of stdin: a button name presses it for a frame, NAME=V sets an axis for a
/// frame and "wait S" runs S seconds of frames. After each step it prints the screen.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Only an argument exactly equal to "internal" picks the built-in sample arrays; any other
        // run scans the songs on disk.
        Register(args.Contains("internal"));
        Application.LoadLevel("Title");
        // LoadLevel only sets the pending scene. This empty step builds Title at the end of the
        // frame, and because the level name changed from none to Title, Do runs a second frame so
        // the title's Start methods have run before the first screen is printed.
        Do("");
        Console.Write(Show());
        string line;
        // HasQuit is tested first, so once Application.Quit has been called no further line is
        // read. End of input also stops the loop.
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            Do(line);
            Console.Write("> {0}\n{1}", line, Show());
        }
    }

    // A step that loads a level runs one more frame, so the new scene has started when it is shown.
    public static void Do(string line)
    {
        // Taken before the step so that a level change made during the frame can be detected
        // below.
        string scene = Application.loadedLevelName;
        line = line.Trim();
        int eq = line.IndexOf('=');
        // A wait presses nothing and never takes the extra load frame. For example, "wait 1" runs
        // 1 / 0.02 = 50 frames and "wait 0.3" runs 15. A wait under 0.01 s rounds to 0 frames, so
        // no frame runs. A number that does not parse throws.
        if (line.StartsWith("wait "))
        {
            for (int frames = (int)Math.Round(float.Parse(line.Substring(5), CultureInfo.InvariantCulture) / Time.deltaTime); frames > 0; frames--)
            {
                Engine.Step();
            }
            return;
        }
        // Only an '=' after the first character makes an axis. "Menu Vertical=0.6" sets axis "Menu
        // Vertical" to 0.6, while a line starting with '=' falls through and is pressed as a
        // button name.
        if (eq > 0)
        {
            Engine.SetAxis(line.Substring(0, eq).Trim(), float.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture));
        }
        else if (line != "")
        {
            // The whole trimmed line is the button name, inner spaces included, as in "Menu OK".
            Engine.Press(line);
        }
        // Engine.Step clears buttons and axes at the end of the frame, so the input lasts exactly
        // one frame.
        Engine.Step();
        if (Application.loadedLevelName != scene)
        {
            // The first step only built the new scene, so this extra frame runs its Start methods
            // and first Update before Show reads it.
            Engine.Step();
        }
    }

    /// <summary>
    /// Objects are listed in the order they were made. Empty GUI texts are skipped so that unused
    /// labels do not clutter the output.
    /// </summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder(string.Format("[{0}]", Application.loadedLevelName));
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>().Where(o => o.isPlaying))
        {
            screen.AppendFormat(" playing {0} at {1:0.00}s", source.clip.name, source.time);
        }
        screen.AppendLine();
        foreach (GUIText text in Object.FindObjectsOfType<GUIText>().Where(o => o.text != ""))
        {
            // Multi-line texts are folded onto one output line, with '|' in place of each line
            // break.
            screen.AppendFormat("  {0} \"{1}\" alpha {2:0.00} at {3}\n", text.name, text.text.Replace(Environment.NewLine, "|"), text.color.a, text.pixelOffset);
        }
        foreach (TrackBeat beat in Object.FindObjectsOfType<TrackBeat>())
        {
            // Expects each beat to be parented to its Track, as Game does when it spawns beats.
            // The red channel of the renderer colour stands for the beat's colour.
            screen.AppendFormat("  beat {0:0.00}s on {1}: scale {2:0.00} colour {3:0.00}\n", beat.Timepoint, beat.transform.parent.name, beat.transform.localScale.x, beat.renderer.material.color.r);
        }
        return screen.ToString();
    }

    /// <summary>
    /// Builders are stored by name, so calling this again, as each test does, replaces them instead
    /// of adding to them. A builder runs at the end of the frame of the load, after the previous
    /// scene's objects that were not kept have been removed.
    /// </summary>
    public static void Register(bool internalSongs)
    {
        Engine.AddScene("Title", () =>
        {
            if (internalSongs)
            {
                Internal();
            }
            else
            {
                new GameObject("MapScanner").AddComponent<ExternalMapScanner>();
            }
            Player();
            Text("NowPlaying", 24, new Vector2(20, 300));
            new GameObject("Title").AddComponent<Title>();
        });

        // The card and the GameLoader are handed over as prefabs. They are taken out of the scene,
        // so they get no frames and are never found until something instantiates them.
        Engine.AddScene("SongSelect", () =>
        {
            Player();
            GameObject selector = new GameObject("SongSelector");
            Text("ScoreText", 24, new Vector2(20, 40)).transform.parent = selector.transform;
            SongSelector songSelector = selector.AddComponent<SongSelector>();
            songSelector.SongEntry = Card();
            songSelector.GameLoader = new GameObject("GameLoader");
            songSelector.GameLoader.AddComponent<GameLoader>();
            Engine.Prefab(songSelector.GameLoader);
        });

        Engine.AddScene("CrossLayout", () =>
        {
            Player();
            Game game = new GameObject("Game").AddComponent<Game>();
            game.ScoreSystem = Text("Score", 24, new Vector2(20, 560)).AddComponent<ScoreSystem>();
            Text("Anouncer", 36, new Vector2(350, 300)).AddComponent<HitAnouncer>();
            // Tracks are named "Track 1" to "Track 4", and each uses its own name as its button.
            // Pressing "Track 2" therefore hits Tracks[1], which is beatmap track index 1.
            game.Tracks = Enumerable.Range(1, 4).Select(i =>
            {
                Track track = new GameObject("Track " + i).AddComponent<Track>();
                track.Button = track.name;
                return track;
            }).ToArray();
            game.TrackBeat = new GameObject("TrackBeat");
            // Show reads each beat's renderer colour, so the prefab needs a Renderer, and every
            // clone copies it.
            game.TrackBeat.AddComponent<Renderer>();
            game.TrackBeat.AddComponent<TrackBeat>().MaxDistance = 8;
            Engine.Prefab(game.TrackBeat);
        });
    }

    /// <summary>
    /// Each scene makes its own player, because a load removes every object that was not kept.
    /// </summary>
    static void Player()
    {
        GameObject player = new GameObject("AudioPlayer");
        player.AddComponent<AudioSource>();
        player.AddComponent<AudioPlayer>();
    }

    /// <summary>
    /// Built with a GUIText plus a ScalableGUIText that takes the size and offset, so the caller
    /// can add a fitting or scoring component to the returned object.
    /// </summary>
    static GameObject Text(string name, int fontSize, Vector2 offset)
    {
        GameObject text = new GameObject(name);
        text.AddComponent<GUIText>();
        ScalableGUIText scalable = text.AddComponent<ScalableGUIText>();
        scalable.FontSize = fontSize;
        scalable.PixelOffset = offset;
        return text;
    }

    // The song card: a 500x250 background with the artist, title and difficulty fitted inside it.
    static GameObject Card()
    {
        GameObject card = new GameObject("SongEntry");
        card.AddComponent<SongEntry>();
        GameObject background = new GameObject("Background");
        background.AddComponent<GUITexture>();
        background.AddComponent<ScalableGUITexture>().PixelInset = new Rect(150, 175, 500, 250);
        background.transform.parent = card.transform;
        // The texts start at x 160 and are fitted to 480 wide. That leaves a 10 pixel margin on
        // each side of the background, which runs from 150 to 650.
        foreach (var line in new[] { new { Name = "ArtistText", Size = 28, Y = 400 }, new { Name = "TitleText", Size = 36, Y = 340 }, new { Name = "DiffText", Size = 24, Y = 220 } })
        {
            GameObject text = Text(line.Name, line.Size, new Vector2(160, line.Y));
            text.AddComponent<FittingGUIText>().FittingSize = new Vector2(480, 48);
            text.transform.parent = card.transform;
        }
        Engine.Prefab(card);
        return card;
    }

    // The same sample songs, set on arrays as a scene would set them.
    static void Internal()
    {
        InternalMapScanner scanner = new GameObject("MapScanner").AddComponent<InternalMapScanner>();
        // Relative to the current directory, which the tests set to the output folder that holds
        // the samples.
        string music = Path.Combine(Environment.CurrentDirectory, "Assets/Music/");
        scanner.Artists = new[] { "Sample Band", "Quiet Duo", "Test Choir" };
        scanner.Titles = new[] { "First Light", "Second Wind", "Third Time" };
        // WWW reads each file as soon as it is made, so a missing sample throws here while the
        // title is being built.
        scanner.AudioClips = new[] { "first/first", "second/second", "third/third" }.Select(o => new WWW("file://" + music + o + ".wav").GetAudioClip(false, false)).ToArray();
        // Each entry lists name and index pairs into Difficulties. The first song uses indices 0,
        // 1 and 2, the second uses 3, and the third uses 4, matching the five text files below.
        scanner.DifficultyNames = new[] { "Easy:0:Normal:1:Hard:2", "Normal:3", "Normal:4" };
        scanner.Difficulties = new[] { "first/easy", "first/normal", "first/hard", "second/normal", "third/normal" }.Select(o => new TextAsset(File.ReadAllText(music + o + ".txt"))).ToArray();
    }
}
