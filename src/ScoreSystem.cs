using System;
using UnityEngine;

/// <summary>
/// Adds up the points of the hits and counts the misses, and shows both.
/// </summary>
public class ScoreSystem : MonoBehaviour
{
    public int Score { get; private set; }
    public int Misses { get; private set; }

    void Start()
    {
        Show();
    }

    public void Hit(int points)
    {
        Score += points;
        Show();
    }

    public void Miss()
    {
        Misses++;
        Show();
    }

    void Show()
    {
        guiText.text = String.Format("Score: {0} Misses: {1}", Score, Misses);
    }
}
