/*
 * Overlays an invisible, unstyled GUI button on the sibling GUITexture's screen rectangle. A click
 * runs the overridable OnClick hook, then tells the optional Listener, passing this GameObject.
 */
using UnityEngine;

public class ClickableGUITexture: MonoBehaviour {
  private GUITexture texture;

  public interface OnClickListener {
    void OnClick(GameObject sender);
  }

  public OnClickListener Listener { get; set; }

  void Start() {
    texture = GetComponent<GUITexture>();
  }

  void OnGUI() {
    Rect rect = texture.GetScreenRect();
    // GetScreenRect counts y up from the bottom of the screen, but GUI rectangles count down from
    // the top, so y is flipped. For example, screen height 600, yMin 100 and height 50 give a top
    // of 450.
    Rect convertedRect = new Rect(rect.xMin, Screen.height-rect.yMin - rect.height, rect.width, rect.height);
    if(GUI.Button(convertedRect, GUIContent.none, GUIStyle.none)) {
     OnClick();
      if(Listener != null) {
        Listener.OnClick(gameObject);
      }
    }
  }

  /// <summary>
  /// Subclasses override this hook; it runs before the Listener is notified.
  /// </summary>
  protected virtual void OnClick() {
  }
}
