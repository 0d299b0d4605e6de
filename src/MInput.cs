/*
 * Static wrappers over Unity Input. GetButton also treats the "Menu Horizontal" and "Menu
 * Vertical" axes beyond ±0.5 as held direction buttons. Dictionaries keyed by button name support
 * edge detection in InternalButtonDown. Update copies the current states into the last states, so
 * that detection depends on Update being called once per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class MInput {
  private static Dictionary<string, bool> lastStates = new Dictionary<string, bool>();
  private static Dictionary<string, bool> currentStates = new Dictionary<string, bool>();

  public static void Update() {
    // Iterates one dictionary and writes the other, so the enumeration is not invalidated.
    foreach(string axis in currentStates.Keys) {
      lastStates[axis] = currentStates[axis];
    }
  }

  public static bool GetButtonDown(string buttonName) {

    return Input.GetButtonDown(buttonName);
  }

  private static bool InternalButtonDown(string buttonName) {
    currentStates[buttonName] = GetButton(buttonName);
    bool last = (lastStates.ContainsKey(buttonName) ? lastStates[buttonName] : false);
    // True only when the button is held now and was not recorded as held at the last Update, or
    // had no recorded state.
    return !last && currentStates[buttonName];
  }

  private static Rect GetRect(float x, float y, float width, float height, float xOffset, float yOffset) {
    int h = Screen.height;
    int w = Screen.width;

    const int virtualHeight = 768;

    // What times bigger is our screen than the virtual
    float ratio = h / (float)virtualHeight;

    Rect rect = new Rect(
        w * x + xOffset * ratio,
        h * y + yOffset * ratio,
        width * ratio,
        height * ratio);

    return rect;
  }

  private static bool TouchedAt(Touch[] touches, float x, float y, float width, float height, float xOffset, float yOffset) {
    // True if any touch lies inside the rectangle; the rectangle is rebuilt for each touch.
    return touches.Aggregate(false, (acc, curr) => {
        return acc || GetRect(x, y, width, height, xOffset, yOffset).Contains(curr.position);
        });
  }

  public static bool GetButton(string buttonName) {
    bool buttonHeld = Input.GetButton(buttonName);
    bool axisHeld = false;

    switch(buttonName) {
      case "Menu Right": axisHeld = Input.GetAxisRaw("Menu Horizontal") > 0.5f; break;
      case "Menu Left": axisHeld = Input.GetAxisRaw("Menu Horizontal") < -0.5f; break;

      // A positive vertical axis counts as "Menu Down" and a negative one as "Menu Up".
      case "Menu Down": axisHeld = Input.GetAxisRaw("Menu Vertical") > 0.5f; break;
      case "Menu Up": axisHeld = Input.GetAxisRaw("Menu Vertical") < -0.5f; break;
    }

    return buttonHeld || axisHeld;
  }
}
