/*
 * Sizes a square NGUI sprite to HDScale or SDScale depending on screen height. It moves the sprite
 * if its GameObject has one of five names. This runs on Awake and on every UICamera resize, in the
 * editor too, and OnDestroy unsubscribes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteAdjuster : MonoBehaviour {

	private UISprite mySprite;

	public int SDScale = 48;
	public int HDScale = 64;

	public bool useTransform;

	void Awake () {
		mySprite = GetComponent<UISprite>();
		UICamera.onScreenResize += ScreenSizeChanged;
		AdjustSprites();
	}
	
	void AdjustSprites () {
		// For example, a 480 px high screen gets 48 by default.
		if (Screen.height >= 500) {
			if(useTransform)
				transform.localPosition = new Vector3(-HDScale,-HDScale);

			mySprite.width = mySprite.height = HDScale;
		}
		else {
			if(useTransform)
				transform.localPosition = new Vector3(-SDScale,-SDScale);

			mySprite.width = mySprite.height = SDScale;
		}
		// Offsets scale with width. For example, with width 64, RightArrowSprite lands at x 169.6,
		// y 41.6.
		switch(transform.name) {
			case "DownArrowSprite":
				transform.localPosition = new Vector3(mySprite.width * 0.82f , transform.localPosition.y, transform.localPosition.z);
				break;
			case "UpArrowSprite":
				transform.localPosition = new Vector3(mySprite.width + mySprite.width * 0.82f, mySprite.width + mySprite.width * 0.35f, transform.localPosition.z);
				break;
			case "RightArrowSprite":
				float offset = mySprite.width * 0.65f;
				transform.localPosition = new Vector3((mySprite.width * 2) + offset, offset, transform.localPosition.z);
				break;
			case "LeftArrowSprite":
				transform.localPosition = new Vector3(mySprite.width, mySprite.width * 0.65f, transform.localPosition.z);
				break;
			case "NextPlayerSprite":
				// x shifts left from its current value each time this runs.
				transform.localPosition = new Vector3(transform.localPosition.x - mySprite.width * 0.35f, mySprite.width * 0.35f, transform.localPosition.z);
				break;
		}
	}

	void OnDestroy() {
		UICamera.onScreenResize -= ScreenSizeChanged;
	}

	void ScreenSizeChanged () {
		AdjustSprites();
	}
}
