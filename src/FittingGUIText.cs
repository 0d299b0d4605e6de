/*
 * Fits Text into the FittingSize box on the sibling GUIText in one of two ways: cut to one line
 * ending in "...", or wrapped into lines keeping as many as fit the height. Sizes are measured
 * with a GUIStyle copied from the GUIText font settings. When a ScalableGUIText is present, those
 * sizes are converted to its template space, so FittingSize is in template units. Update reformats
 * only when the text or font settings change.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[ExecuteInEditMode]
public class FittingGUIText: MonoBehaviour {
  public string Text;
  public bool DottingOut = true;
  public Vector2 FittingSize;

  private ScalableGUIText scaleText;

  private string oldText;
  private Font oldFont;
  private int oldFontSize;
  private FontStyle oldFontStyle;

  void Start() {
    scaleText = GetComponent<ScalableGUIText>();
  }

  void Update() {
    if(HasChanged) {
      if(DottingOut) {
        FormatDottingOut();
      } else {
        FormatLines();
      }
    }
  }

  /// <summary>
  /// Reading this property stores the current values, so it reports each change only once; a second
  /// read in the same frame returns false.
  /// </summary>
  private bool HasChanged {
    get {
      if(Text != oldText ||
         guiText.font != oldFont ||
         guiText.fontSize != oldFontSize ||
         guiText.fontStyle != oldFontStyle) {

        oldText = Text;
        oldFont = guiText.font;
        oldFontSize = guiText.fontSize;
        oldFontStyle = guiText.fontStyle;

        return true;
      }
      return false;
    }
  }

  private Vector2 GetSize(string text) {
    GUIStyle style = new GUIStyle {
      font = guiText.font,
      fontSize = guiText.fontSize,
      fontStyle = guiText.fontStyle,
    };

    Vector2 size = style.CalcSize(new GUIContent(text));

    return ConvertToVirtual(size);
  }

  private Vector2 ConvertToVirtual(Vector2 size) {
    if(scaleText == null) {
      return size;
    }

    int screenHeight = Screen.height;
    // Example: template height 600 on a 1200-pixel screen gives ratio 0.5, so a measured width of
    // 40 pixels counts as 20 units.
    float screenRatio = scaleText.ScreenTemplate.y / screenHeight;

    return size * screenRatio;
  }

  private void FormatDottingOut() {
    string firstFitted = FirstFit(Text);

    if(firstFitted.Length < Text.Length) {
      // Replaces the last three fitting characters with the dots so the total width stays close to
      // the fitted width. If fewer than three characters fit, only the dots are left.
      guiText.text = firstFitted.Substring(0, Math.Max(firstFitted.Length - 3, 0)) + "...";
    } else {
      guiText.text = Text;
    }
  }
 
  void FormatLines() {
    List<string> lineList = new List<string>();
    string toSplit = Text;
    // Each pass removes one fitting line from the front, and the loop ends when Split leaves
    // nothing. An empty Text still yields one empty line.
    do {
      string line = Split(toSplit, out toSplit);
      lineList.Add(line);
    } while(toSplit != string.Empty);

    string fittedLines = FitLines(lineList.ToArray());

    guiText.text = fittedLines;
  }

  private string FitLines(string[] lines) {
    int length = 0;
    bool looping = true;

    // Tries prefixes of 0 up to all lines and keeps the longest whose height fits, stopping at the
    // first one that is too tall.
    for(int i = 0; i <= lines.Length && looping; i++) {
      string str = string.Join(Environment.NewLine, lines.Take(i).ToArray());
      Vector2 size = GetSize(str);

      if(size.y <= FittingSize.y) {
        length = i;
      } else {
        looping = false;
      }
    }

    string fitted = string.Join(Environment.NewLine, lines.Take(length).ToArray());
    return fitted;
  }

  private string Split(string inStr, out string outStr) {
    string firstFitted = FirstFit(inStr);

    // make sure we don't split inside a word if we don't have to; if nothing fits, the rest is dropped
    if(firstFitted.Length < inStr.Length && firstFitted.Length > 0) {
      int lastwhite = firstFitted.LastIndexOf(' ');

      // Breaks at the last space only if it falls in the final quarter of the fitted text;
      // otherwise it cuts mid-word. Example: with 20 fitted characters, a space at index 16 ends
      // the line there and the next line starts after it. A space at 10, or no space at all (-1),
      // cuts after character 20.
      if(lastwhite < firstFitted.Length*3/4) {
        outStr = inStr.Substring(firstFitted.Length);
        return firstFitted;
      } else {
        outStr = inStr.Substring(lastwhite + 1);
        return firstFitted.Substring(0, lastwhite);
      }
    }

    outStr = string.Empty;
    return firstFitted;
  }

  private string FirstFit(string str) {
    int length = 0;
    bool looping = true;

    // Measures every prefix from empty to the whole string, one CalcSize per character, and stops
    // at the first one that is too wide.
    for(int i = 0; i <= str.Length && looping; i++) {
      string current = str.Substring(0, i);
      Vector2 currentSize = GetSize(current);
      if(currentSize.x <= FittingSize.x) {
        length = i;
      } else {
        looping = false;
      }
    }

    string fitted = str.Substring(0, length);
    return fitted;
  }
}
