/*
 * Base for song sources. Subclasses list songs, load difficulty text and audio clips, and store
 * high scores. The base class supplies metadata parsing, the AudioClipLoaded event, and a Start
 * that keeps a single scanner alive across scene loads. ReadMetadata turns text with [Metadata]
 * and [Difficulties] sections into a SongEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public abstract class MapScanner: MonoBehaviour {
  public struct SongEntry {
    public int ID;
    public string Artist;
    public string Title;
    public string Folder;
    public string AudioFile;
    public string[,] Difficulties;

    /// <summary>
    /// ReadMetadata sets this when parsing throws outside its per-line handlers, marking the entry
    /// for callers to discard.
    /// </summary>
    public bool Empty;
  }

  public delegate void AudioClipLoadedEventHandler(AudioClip clip, string reason = "");

  public event AudioClipLoadedEventHandler AudioClipLoaded;

  /// <summary>
  /// Subclasses raise the event through this method; with no subscribers nothing happens.
  /// </summary>
  protected void CallAudioClipLoaded(AudioClip clip, string reason = "") {
    if(AudioClipLoaded != null) {
      AudioClipLoaded(clip, reason);
    }
  }

  private enum MetadataSection { None, Metadata, Difficulties };

  protected SongEntry ReadMetadata(string metadata) {
    SongEntry entry = new SongEntry();

    try {
      entry.Empty = false;
      // Splits on any line ending. Lines that are empty or start with "//" are skipped.
      string[] lines = metadata.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(o => !o.StartsWith("//")).ToArray();
      MetadataSection section = MetadataSection.None;

      List<string[]> diffs = new List<string[]>();

      for(int i = 0; i < lines.Length; i ++) {

        if(lines[i].StartsWith("[") && lines[i].EndsWith("]")) {
          try {
            // The header name must match an enum member exactly. An unknown name logs an error and
            // resets to None, so following lines fail until the next valid header.
            section = (MetadataSection)Enum.Parse(typeof(MetadataSection), lines[i].Substring(1, lines[i].Length-2)); 
          } catch(Exception e) {
            Debug.LogError(e);
            section = MetadataSection.None;
          }
          continue;
        }
        try {
          switch(section) {
            case MetadataSection.Metadata:
              // A line such as "Title:a:b" keeps "a:b": only the first colon splits.
              string[] split = lines[i].Split(new char[] { ':' }, 2);
              // Only the keys Artist, Title and Audiofile are accepted. Any other key, or a line
              // with no colon, throws and is logged below, which skips just that line.
              switch(split[0]) {
                case "Artist" : entry.Artist = split[1]; break;
                case "Title" : entry.Title = split[1]; break;
                case "Audiofile" : entry.AudioFile = split[1]; break;
                default : throw new NotSupportedException();
              }
              break;
            case MetadataSection.Difficulties:
              string[] pair = lines[i].Split(new char[] { ':' }, 2);
              // A difficulty line with no colon yields a one-item array, and the copy loop below
              // then throws, which marks the whole entry Empty.
              diffs.Add(pair);
              break;
            // Lines before any header, or under an unknown one, throw here and are logged and
            // skipped.
            default: throw new NotSupportedException();
          }
        } catch(Exception e) {
          Debug.LogError(e);
        }
      }

      string[,] difficulties = new string[diffs.Count, 2];
      for(int i = 0; i < diffs.Count; i ++) {
        difficulties[i, 0] = diffs[i][0];
        difficulties[i, 1] = diffs[i][1];
      }

      // The ID is the struct's hash, taken before Difficulties is assigned and before callers set
      // Folder, so it depends only on the fields parsed above.
      entry.ID = entry.GetHashCode();
      entry.Difficulties = difficulties;
    } catch(Exception e) {
      Debug.LogException(e);
      entry.Empty = true;
    }

    return entry;
  }

  public abstract SongEntry[] GetSongEntries();

  public abstract string GetDifficulty(SongEntry song, string diff);

  public abstract AudioClip GetAudioClip(SongEntry song);

  public abstract void RequestAudioClip(SongEntry song);

  public abstract int GetHighscore(SongEntry song, string diff);

  public abstract bool SetHighscore(SongEntry song, string diff, int score);

  protected void Start() 
  {
    // Only need one instance at any time
    if(FindObjectsOfType<MapScanner>().Count() > 1) 
    {
      Debug.Log(string.Format("[{0}] Destroying MapScanner", GetType().Name));
      Destroy(this.gameObject);
    }
    else 
    {
      Debug.Log(string.Format("[{0}] Keeping MapScanner", GetType().Name));
      DontDestroyOnLoad(this.gameObject);
    }
  }
}
