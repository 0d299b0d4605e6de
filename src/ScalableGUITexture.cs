/*
 * Each frame, sets the sibling GUITexture's pixel inset to PixelInset multiplied by screen height
 * over ScreenTemplate.y. All four values use this height ratio; for example, width 100 becomes 200
 * at 1200 high.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScalableGUITexture: MonoBehaviour {
  public Vector2 ScreenTemplate = new Vector2(800, 600);
  public Rect PixelInset = new Rect(0,0,0,0);

  private GUITexture texture;

  void Start() {
    texture = GetComponent<GUITexture>();
  }

  void Update() {
    int height = Screen.height;

    float ratio = height / ScreenTemplate.y;

    texture.pixelInset = new Rect(PixelInset.xMin * ratio, PixelInset.yMin * ratio, PixelInset.width * ratio, PixelInset.height * ratio);
  }
}
