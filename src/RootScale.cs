/*
 * Keeps the UIRoot's maximumHeight equal to the screen width, both on Awake and after every screen
 * resize event.
 */
using UnityEngine;

public class RootScale : MonoBehaviour {
  private void Awake()
  {
    GetComponent<UIRoot>().maximumHeight = Screen.width;

    UICamera.onScreenResize += ScreenSizeChanged;
  }

  private void OnDestroy()
  {
    // Unsubscribing stops the static event from calling a destroyed component.
    UICamera.onScreenResize -= ScreenSizeChanged;
  }

  private void ScreenSizeChanged()
  {
    GetComponent<UIRoot>().maximumHeight = Screen.width;
  }
}
