/*
 * Shows a sequence of logos, fading each one in and out, then hands over to the main menu. Update
 * raises the sprite's alpha to 1, FadeOut holds it there for half a second, and Update then lowers
 * it to 0. FadeIn then loads the next logo or, after the last one, enables the menu, plays music
 * and destroys the splash hierarchy. The static hasJustStarted flag outlives scene reloads, so
 * later loads skip the logos.
 */
using UnityEngine;
using System.Collections;

public class StartScreen : MonoBehaviour {

	public Camera mainMenuCamera;
	public MainMenuHandler mainMenuHandler;
	public AudioSource music;
	public string[] logoNames = new string[2];
	public float fadeSpeed = 0.5f;

	private UISprite mySprite;
	private int logoIndex = 0;
	private bool animateAlpha = false;
	private bool isFadeIn = false;

	public static bool hasJustStarted = true;

	void Start() {

		// Destroy only takes effect at the end of the frame, so the logo setup below still runs
		// once.
		if (!hasJustStarted) {

			mainMenuCamera.enabled = true;
			mainMenuHandler.enabled = true;

			if (music.enabled && !music.isPlaying) {
				music.Play();
			}

			Destroy(transform.root.gameObject);
		}

		mySprite = GetComponent<UISprite>();
		mySprite.spriteName = logoNames[logoIndex];

		logoIndex += 1;

		mySprite.alpha = 0f;
		animateAlpha = true;
		isFadeIn = true;

	}

	void Update() {
		if (animateAlpha) {
			if (isFadeIn) {
				// At a fadeSpeed of 0.5, a full fade takes 1 / 0.5 = 2 seconds.
				mySprite.alpha += Time.deltaTime * fadeSpeed;
				if (mySprite.alpha >= 1f) {
					// FadeOut clears animateAlpha before its first yield, so this coroutine starts
					// only once per logo.
					StartCoroutine(FadeOut());
				}
			} else {
				mySprite.alpha -= Time.deltaTime * fadeSpeed;
				if (mySprite.alpha <= 0f) {
					FadeIn();
				}
			}
		}
	}

	private void FadeIn() {
		if (logoIndex > logoNames.Length - 1) {
			
			animateAlpha = false;
			hasJustStarted = false;

			mainMenuCamera.enabled = true;
			mainMenuHandler.enabled = true;

			music.Play();

			Destroy(transform.root.gameObject);

		} else {
			mySprite.alpha = 0f;
			mySprite.spriteName = logoNames[logoIndex];
			
			logoIndex += 1;

			isFadeIn = true;
			animateAlpha = true;
		}
	}

	private IEnumerator FadeOut() {
		mySprite.alpha = 1f;
		animateAlpha = false;
		yield return new WaitForSeconds(0.5f);

		isFadeIn = false;
		animateAlpha = true;
	}

	private void FixResolution() {
		if (!Screen.fullScreen) {
			return;
		}
		
		Screen.SetResolution(9999, 9999, true);
	}
}
