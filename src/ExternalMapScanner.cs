/*
 * Reads songs from folders under Assets/Music in the working directory, each of which needs a
 * meta.txt parsed by the base class. It loads their audio from disk through a small
 * most-recently-used cache. High scores are stored as "ID:difficulty:score" lines in the
 * Assets/highscores text file. The constructor sets the root folder and makes sure the score file
 * exists, and Start then builds the cache. GetAudioClip depends on the cache, which exists only
 * once Start has run.
 */
using UnityEngine;
using System;
using System.Linq;

using System.IO;

using System.Threading;

public class ExternalMapScanner : MapScanner 
{
	/// <summary>
	/// When true, Start sizes the cache to the scanned song count and loads every clip up front, so
	/// no clip from that scan is evicted.
	/// </summary>
	public bool PreloadAll = false;
	public int NormalCacheSize = 6;

	private Thread clipLoadThread;
	private string rootFolder;
	private AudioClipCache cache;

	/// <summary>
	/// Holds at most Size clips in a list ordered from least to most recently used, matched by song
	/// ID only. A hit moves its entry to the end. A miss loads the clip through the scanner and
	/// trims entries from the front.
	/// </summary>
	private class AudioClipCache 
	{
		private class Tuple<T1, T2> 
		{
			public T1 Item1 { get; set; }
			public T2 Item2 { get; set; }
		}

		public AudioClipCache(int size, ExternalMapScanner scanner) 
		{
			clips = new System.Collections.Generic.List<Tuple<SongEntry, AudioClip>>();

			Scanner = scanner;
			Size = size;
		}

		private System.Collections.Generic.List<Tuple<SongEntry, AudioClip>> clips;

		public AudioClip this[SongEntry song] {
			get { return GetClip(song); }
		}

		public AudioClip GetClip(SongEntry song) 
		{
			Tuple<SongEntry, AudioClip> item = clips.FirstOrDefault(o => o.Item1.ID == song.ID);

			if (item == null) 
			{
				AudioClip clip = Scanner.GetAudioClipInternal(song);

				clips.Add(new Tuple<SongEntry, AudioClip> { Item1 = song, Item2 = clip});
				// Example: with Size 6 and six clips cached, a seventh song makes Count 7 and the
				// entry at index 0 is removed. With Size 0 the new clip is dropped at once but
				// still returned.
				while (clips.Count > Size)
					clips.RemoveAt(0);

				return clip;

			} 
			else
			{
				// Removing and re-adding moves the hit to the end, marking it most recently used.
				clips.Remove(item);
				clips.Add(item);
				return item.Item2;
			}
		}

		public int Size { get; private set; }
		public ExternalMapScanner Scanner { get; private set; }
	}

	struct Highscore 
	{
		public int ID;
		public string Diff;
		public int Score;
	}

	void Start() 
	{
		// Runs the base single-instance check, which may destroy this object; the cache is built
		// afterwards either way.
		base.Start();

		if (!PreloadAll) 
		{
			Debug.Log("No preload.");

			cache = new AudioClipCache(NormalCacheSize, this);

		} 
		else 
		{
			Debug.Log("Preloading all songs...");

			// Preload all
			SongEntry[] songs = GetSongEntries();
			cache = new AudioClipCache(songs.Length, this);
			foreach (SongEntry song in songs)
				cache.GetClip(song);
		}
	}

	public ExternalMapScanner() {
		rootFolder = Path.Combine(Environment.CurrentDirectory, "Assets");

		// Creates an empty highscores file so that the ReadAllLines calls in GetHighscore and
		// SetHighscore find a file.
		if (!File.Exists(Path.Combine(rootFolder, "highscores"))) {
			File.CreateText(Path.Combine(rootFolder, "highscores")).Close();
		}
	}

	public override SongEntry[] GetSongEntries() {
		string[] folders = Directory.GetDirectories(Path.Combine(rootFolder, "Music"));

		SongEntry[] list = folders
			.Where(o => File.Exists(Path.Combine(o, "meta.txt")))
			.Select(o =>  {
					SongEntry e = ReadMetadata(File.ReadAllText(Path.Combine(o, "meta.txt")));
					e.Folder = o.Replace('\\', '/');
					return e;
			})
			.Where(o => !o.Empty)
			.ToArray();

		return list;
	}

	public override string GetDifficulty(SongEntry song, string diff) 
	{
		return File.ReadAllText(Path.Combine(song.Folder, string.Format("{0}.txt", diff)));
	}
		
	public override AudioClip GetAudioClip(SongEntry song) {
		return cache[song];
	}

	private AudioClip GetAudioClipInternal(SongEntry song) {
		string path = string.Format("file:///{0}/{1}", song.Folder, song.AudioFile);
		Debug.Log(string.Format("Loading audio file {0}", song.AudioFile));
		WWW www = new WWW(path);

		// The two false arguments request a non-3D, non-streamed clip.
		AudioClip clip = www.GetAudioClip(false, false);

		return clip;
	}

	/// <summary>
	/// Loads the clip directly without going through the cache, then raises AudioClipLoaded with an
	/// empty reason.
	/// </summary>
	public override void RequestAudioClip(SongEntry song) {

		if(null != clipLoadThread) 
		{
			clipLoadThread.Abort();
		}

		string path = string.Format("file:///{0}/{1}", song.Folder, song.AudioFile);

		WWW www = new WWW(path);
		AudioClip clip = www.GetAudioClip(false, false);

		int size = www.size;

		CallAudioClipLoaded(clip, string.Empty);

		if(null != clipLoadThread) 
		{
			clipLoadThread.Start();
		}
	}

	public override int GetHighscore(SongEntry song, string diff) 
	{
		// Each line must have the form "ID:difficulty:score"; any other line makes int.Parse or
		// the index throw. The query is lazy, so the lines are parsed again by both Any and
		// Single.
		var lines = File.ReadAllLines(Path.Combine(rootFolder, "highscores"))
			.Select(o => { 
					var segs = o.Split(':'); 
					return new Highscore { 
						ID = int.Parse(segs[0]), 
						Diff = segs[1], 
						Score = int.Parse(segs[2])
					};
					});

		if(lines.Any(o => o.ID == song.ID && o.Diff == diff)) 
		{
			// SetHighscore keeps one line per ID and difficulty; two matching lines would make
			// Single throw.
			return lines.Single(o => o.ID == song.ID && o.Diff == diff).Score;
		} 

		return 0;
	}

	public override bool SetHighscore(SongEntry song, string diff, int score) 
	{
		// Only a strictly higher score is written; an equal or lower score returns false and
		// leaves the file unchanged.
		if(score > GetHighscore(song, diff)) 
		{
			var lines = File.ReadAllLines(Path.Combine(rootFolder, "highscores"))
				.Select(o => { 
						var segs = o.Split(':'); 
						return new Highscore { 
							ID = int.Parse(segs[0]), 
							Diff = segs[1], 
							Score = int.Parse(segs[2])
						};
						});
			lines = lines.Where(o=> !(o.ID == song.ID && o.Diff == diff));

			// ReadAllLines has already loaded the whole file into memory, so the truncation caused
			// by opening this writer does not lose the other lines.
			var writer = new StreamWriter(Path.Combine(rootFolder, "highscores"));
			foreach(Highscore line in lines) {
				writer.WriteLine("{0}:{1}:{2}", line.ID, line.Diff, line.Score);
			}
			// The new best score is written last, after all other pairs.
			writer.WriteLine("{0}:{1}:{2}", song.ID, diff, score);
			writer.Close();
			
			return true;
		}

		return false;
	}
}
