/*
 * Gives a UI element hover feedback by polling UICamera's last hit each frame, and stays idle
 * until the start screen is done. Moving off the element, or onto nothing, tweens colour and scale
 * back to normal. Entering it tweens to the hover values, messages targetMessage, plays a sound
 * and, for level entries, highlights the parent level. isHovered makes the enter effects fire once
 * per hover, and LevelMaster.lastSelectedLevel holds the single level that all instances share as
 * highlighted.
 */
using UnityEngine;
using AnimationOrTween;

public class UIHover : MonoBehaviour {

	public bool useColor = true;
	public bool pressNormal = true;
	public Color normalColor = Color.white;
	public Color hoverColor = Color.green;
	public Color pressedColor = Color.grey;

	public AudioSource audioTarget;
	public AudioClip hoverSFX;
	public GameObject targetMessage;
	public string methodName;

	public Vector3 normalScale = Vector3.one;
	public Vector3 hoverScale = new Vector3(1.25f, 1.25f, 1.25f);
	public float durationIn = 0.2f;
	public float durationOut = 0.2f;

	public bool useScale;

	public Transform rows;

	private GameObject myGameObject;
	private Transform levelTransform;
	private bool isHovered = false;

	void OnDisable()
	{
		// myGameObject is set in Start, so a disable before Start skips these zero-duration
		// snap-back tweens.
		if (useColor && myGameObject) {
			TweenColor.Begin(myGameObject, 0, normalColor);
		}
		
		if (useScale && myGameObject) {
			TweenScale.Begin(myGameObject, 0f, normalScale);
		}

		isHovered = false;
	}

	void Start() {
		myGameObject = gameObject;
		levelTransform = myGameObject.transform.parent;	
	}

	void Update() {
		if (StartScreen.hasJustStarted) {
			return;
		}

		Collider col = UICamera.lastHit.collider; 

		if (col && col.gameObject != myGameObject) {
			if (useColor) {
				TweenColor.Begin(myGameObject, durationOut, normalColor);
			}

			if (useScale) {
				TweenScale.Begin(myGameObject, durationOut, normalScale);
			}

			isHovered = false;

			// HoverOnLevel acts on the shared lastSelectedLevel, so only the instance whose parent
			// is that level resets it.
			if (rows && LevelMaster.lastSelectedLevel == levelTransform) {
				HoverOnLevel(0.15f, 0.15f, Color.white, Vector3.one, false);
			}
		} else if (!col) {

			if (useColor) {
				TweenColor.Begin(myGameObject, durationOut, normalColor);
			}

			if (useScale) {
				TweenScale.Begin(myGameObject, durationOut, normalScale);
			}

			if (rows && LevelMaster.lastSelectedLevel == levelTransform) {
				HoverOnLevel(0.15f, 0.15f, Color.white, Vector3.one, false);
			}

			isHovered = false;
			
		} else if (col && !isHovered) {
			// The first branch takes every other collider, so here the hit is this element itself.
			isHovered = true;

			if (useColor) {
				TweenColor.Begin(myGameObject, durationIn, hoverColor);
			}

			if (useScale) {
				TweenScale.Begin(myGameObject, durationIn, hoverScale);
			}

			if (targetMessage) {
				targetMessage.SendMessage(methodName);
			}

			// rows is only tested for presence; when it is set, the previous level is reset before
			// this parent becomes the highlighted one at 1.1 scale.
			if (rows) {
				if (LevelMaster.lastSelectedLevel != null) {
					HoverOnLevel(0.15f, 0.15f, Color.white, Vector3.one, false);
				}

				LevelMaster.lastSelectedLevel = levelTransform;
				HoverOnLevel(0.15f, 0.15f, Color.green, new Vector3(1.1f, 1.1f, 1.1f), true);
			}

			PlayHoverSFX();
		} else if (col && Input.GetMouseButtonUp(0) && useColor && pressNormal) {
			TweenColor.Begin(myGameObject, durationIn, normalColor);
		}
	}
	
	private void PlayHoverSFX() {
		// Skips when no clip is set or the source is within its first 0.35 seconds of playing, so
		// quick hovers don't keep restarting the sound.
		if (!hoverSFX || (audioTarget.isPlaying && audioTarget.time <= 0.35f)) {
			return;
		}

		audioTarget.clip = hoverSFX;
		audioTarget.Play();
	}

	private void HoverOnLevel(float colorDuration, float scaleDuration, Color color, Vector3 scale, bool playSFX) {

		// Expects the level to have children named Background and Label.
		GameObject background = LevelMaster.lastSelectedLevel.FindChild("Background").gameObject;
		GameObject label = LevelMaster.lastSelectedLevel.FindChild("Label").gameObject;

		TweenColor.Begin(background, colorDuration, color);
		TweenScale.Begin(background, scaleDuration, scale);
		TweenScale.Begin(label, scaleDuration, scale);

		if (playSFX) {
			PlayHoverSFX();
		}
	}
}
