using System.Linq;
using UnityEngine;

/// <summary>
/// A column of beats; its button hits the earliest beat still on it.
/// </summary>
public class Track : MonoBehaviour
{
    public string Button;

    public Game Game { get; set; }

    void Update()
    {
        if (Input.GetButtonDown(Button))
        {
            TrackBeat beat = GetComponentsInChildren<TrackBeat>().OrderBy(o => o.Timepoint).FirstOrDefault();
            if (beat != null)
            {
                beat.TryHit();
            }
        }
    }
}
