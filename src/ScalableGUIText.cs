/*
 * Each frame, multiplies the sibling GUIText's font size, pixel offset and tab size by screen
 * height over ScreenTemplate.y. For example, FontSize 20 on a 900-high screen with a 600 template
 * becomes 30, truncated to an integer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScalableGUIText: MonoBehaviour {
  public int FontSize;
  public Vector2 ScreenTemplate = new Vector2(800, 600);
  public Vector2 PixelOffset = Vector2.zero;
  public float TabSize = 4f;

  private GUIText text;

  void Start() {
    text = GetComponent<GUIText>();
  }

  void Update() {
    int height = Screen.height;

    float ratio = height / ScreenTemplate.y;
    text.fontSize = (int)(FontSize * ratio);
    text.pixelOffset = PixelOffset * ratio;
    text.tabSize = TabSize * ratio;
  }
}
