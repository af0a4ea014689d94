/*
 * Sets a UILabel's font size and right anchor from screen height at Awake and on every UICamera
 * resize, unsubscribing on destroy; heights above 500 pixels get size 26.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LabelAdjuster : MonoBehaviour {

	private UILabel myLabel;

	private void Awake()
	{
		myLabel = GetComponent<UILabel>();

		UICamera.onScreenResize += ScreenSizeChanged;
		AdjustLabel();
	}

	private void AdjustLabel()
	{
		if (Screen.height > 500)
		{
			myLabel.fontSize = 26;
			myLabel.rightAnchor.Set(5.65f, 0);
		}
		else
		{
			myLabel.fontSize = 20;
			myLabel.rightAnchor.Set(5.92f, 0);
		}
	}

	private void OnDestroy()
	{
		UICamera.onScreenResize -= ScreenSizeChanged;
	}

	private void ScreenSizeChanged()
	{
		AdjustLabel();
	}
}
