/*
 * Drives one beat marker. Each frame it scales the marker up, pushes it out and dims it according
 * to how many beat subdivisions remain until Timepoint. It counts a miss once the time passes the
 * okay window. TryHit grades a press by timing distance, and both hits and misses report to
 * Track.Game.ScoreSystem and destroy the marker.
 */
using UnityEngine;

public class TrackBeat: MonoBehaviour {
  public float Timepoint;
  public int MaxDistance;
  public float BeatCircleFactor = 0.75f;
  public float ExtraSpeed = 1.0f;
  public float beatDistance = 1f;

  public Track Track { get; set; }

  private AudioPlayer audioPlayer;
  private HitAnouncer anouncer;

  void Start() {
    audioPlayer = FindObjectOfType<AudioPlayer>();
    anouncer = FindObjectOfType<HitAnouncer>();
  }

  void CalcBeatDistance() {
    float diff = Timepoint - audioPlayer.CurrentTime;

    // Seconds per beat subdivision, 60 / BPM / divisor; for example, 120 BPM with divisor 2 gives
    // 0.25 s.
    float beatDur = 1.0f / audioPlayer.CurrentBPM * 60 / audioPlayer.CurrentBeatDivisor;

    // This local shadows the field. The field receives the value capped at MaxDistance, with no
    // lower bound, so it turns negative after Timepoint.
    float beatDistance = diff*ExtraSpeed / beatDur;
    this.beatDistance = beatDistance > MaxDistance ? MaxDistance : beatDistance;
  }

  void Update() {
    CalcBeatDistance();

    float scale = 1.0f;
    if(beatDistance > 0) {
      // A farther beat gives a larger scale: factor 0.75 at distance 2 gives 1/0.5625 ≈ 1.78. At
      // or past the beat the scale stays 1.
      scale = 1 / Mathf.Pow(BeatCircleFactor, beatDistance);
    }

    transform.localPosition = new Vector3(-5, 0, 5) * scale;
    transform.localScale = new Vector3(scale, scale, scale);
    // Brightness runs from 0 at MaxDistance to full at the beat; past the beat the factor exceeds
    // 1.
    renderer.material.color = Color.white * (1 - beatDistance / MaxDistance);

    // Check for miss
    if(audioPlayer.CurrentTime > Timepoint + Track.Game.OkayZone) {
      Miss();
    }
  }

  public void TryHit() {
    float dist = Mathf.Abs(Timepoint - audioPlayer.CurrentTime);
    // Zones are checked from tightest to widest, so the first match gives the best grade. A press
    // beyond MissZone does nothing and the marker remains.
    if(dist <= Track.Game.PerfectZone) {
      Hit(Track.Game.PerfectPoints);
      anouncer.Anounce(HitAnouncer.HitType.Perfect);
    } else if(dist <= Track.Game.GoodZone) {
      Hit(Track.Game.GoodPoints);
      anouncer.Anounce(HitAnouncer.HitType.Good);
    } else if(dist <= Track.Game.OkayZone) {
      Hit(Track.Game.OkayPoints);
      anouncer.Anounce(HitAnouncer.HitType.Okay);
    } else if(dist <= Track.Game.MissZone) {
      Miss();
    }
  }

  void Hit(int points) {
    Track.Game.ScoreSystem.Hit(points);
    Destroy(gameObject);
  }
  void Miss() {
    Track.Game.ScoreSystem.Miss();
    Destroy(gameObject);
    anouncer.Anounce(HitAnouncer.HitType.Miss);
  }
}
