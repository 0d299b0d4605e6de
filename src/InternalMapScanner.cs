/*
 * Serves songs built into the project from parallel inspector arrays, where index i describes the
 * song with ID i. High scores are stored in PlayerPrefs under "ID:difficulty" keys.
 */
using UnityEngine;

public class InternalMapScanner: MapScanner {
  public AudioClip[] AudioClips;
  public string[] Artists;
  public string[] Titles;
  public string[] DifficultyNames;
  public TextAsset[] Difficulties;

  /// <summary>
  /// -1 uses every entry in Artists; any other value is taken as the song count and must not exceed
  /// the array lengths.
  /// </summary>
  public int Limit = -1;

  public override SongEntry[] GetSongEntries() {
    int count = Limit == -1 ? Artists.Length : Limit;
    SongEntry[] list = new SongEntry[count];
    for(int i = 0; i < count; i ++) {
      list[i] = new SongEntry { Artist = Artists[i], Title = Titles[i], Difficulties = SplitDiffs(DifficultyNames[i]), ID = i };
    }

    return list;
  }

  private string[,] SplitDiffs(string difficultyNames)
  {
    // Items are read in pairs and swapped into each row. Example: "Easy:0:Hard:1" gives rows {0,
    // Easy} and {1, Hard}; an odd trailing item is ignored.
    string[] items = difficultyNames.Split(':');
    string[,] split = new string[items.Length/2, 2];
    for(int i = 0; i < items.Length/2; i ++) 
    {
      split[i, 0] = items[i*2+1];
      split[i, 1] = items[i*2];
    }

    return split;
  }

  public override string GetDifficulty(SongEntry song, string diff) {
    // diff is parsed as an index into Difficulties, which is shared by all songs rather than
    // looked up per song.
    int index = int.Parse(diff);
    return Difficulties[index].text;
  }

  public override AudioClip GetAudioClip(SongEntry song) {
    return AudioClips[song.ID];
  }

  public override int GetHighscore(SongEntry song, string diff) 
  {
    return PlayerPrefs.GetInt(string.Format("{0}:{1}", song.ID, diff), 0);
  }

  public override bool SetHighscore(SongEntry song, string diff, int score) 
  {
    if(GetHighscore(song, diff) < score) 
    {
      PlayerPrefs.SetInt(string.Format("{0}:{1}", song.ID, diff), score);
      return true;
    }

    return false;
  }

  public override void RequestAudioClip(SongEntry song) {
    // Clips are already loaded, so the event fires at once with the default reason.
    CallAudioClipLoaded(GetAudioClip(song));
  }
}
