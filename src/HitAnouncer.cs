using UnityEngine;

/// <summary>
/// Shows how the last beat was judged.
/// </summary>
public class HitAnouncer : MonoBehaviour
{
    public enum HitType { Perfect, Good, Okay, Miss }

    public void Anounce(HitType type)
    {
        guiText.text = type.ToString();
    }
}
