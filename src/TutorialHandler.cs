/*
 * Pages through tutorial images: the next and previous buttons step pageIndex, and ShowPage swaps
 * the sprite, updates the page counter and sets which buttons are visible. The three sprites are
 * re-anchored to the screen width at start and on every resize that UICamera reports. That event
 * is unsubscribed in OnDestroy, so it never calls into a destroyed handler.
 */
using UnityEngine;

public class TutorialHandler : MonoBehaviour {

	public UISprite tutorialPage;
	public UISprite tutorialBackgroundSprite;
	public UISprite tutorialSprite;

	public GameObject nextButton;
	public GameObject previousButton;
	public UILabel pageLabel;
	
	public string[] pages;
	private int pageIndex = 0;
	
	void Start() {
		UICamera.onScreenResize += ScreenSizeChanged;
		AdjustTutorialPage();

		ShowPage();
	}

	private void AdjustTutorialPage() {
		// Screens wider than 800 pixels get side anchors at 0.15 and 0.85; narrower ones get 0.03
		// and 0.97, which leaves less margin.
		if (Screen.width > 800) {
			tutorialPage.leftAnchor.Set(0.15f, 0f);
			tutorialPage.rightAnchor.Set(0.85f, 0f);

			tutorialBackgroundSprite.leftAnchor.Set(0.15f, 0f);
			tutorialBackgroundSprite.rightAnchor.Set(0.85f, 0f);

			tutorialSprite.leftAnchor.Set(0.15f, 0f);
			tutorialSprite.rightAnchor.Set(0.85f, 0f);

		} else {
			tutorialPage.leftAnchor.Set(0.03f, 0f);
			tutorialPage.rightAnchor.Set(0.97f, 0f);

			tutorialBackgroundSprite.leftAnchor.Set(0.03f, 0f);
			tutorialBackgroundSprite.rightAnchor.Set(0.97f, 0f);

			tutorialSprite.leftAnchor.Set(0.03f, 0f);
			tutorialSprite.rightAnchor.Set(0.97f, 0f);
		}
	}

	public void OnNextClick() {
		if (GUIMaster.instance.myAudio.isPlaying) {
			GUIMaster.instance.myAudio.Stop();
		}
		GUIMaster.instance.PlayOneShot(GUIMaster.instance.clickButtonSFX);
		pageIndex += 1;
		ShowPage();
	}

	public void OnPreviousClick() {
		if (GUIMaster.instance.myAudio.isPlaying) {
			GUIMaster.instance.myAudio.Stop();
		}
		GUIMaster.instance.PlayOneShot(GUIMaster.instance.clickButtonSFX);
		pageIndex -= 1;
		ShowPage();
	}

	private void ShowPage() {
		tutorialPage.spriteName = pages[pageIndex];
		pageLabel.text = (pageIndex + 1) + "/" + pages.Length;

		// Hiding next on the last page and previous on the first keeps pageIndex inside pages;
		// with 5 pages, index 0 shows 1/5 and only the next button.
		nextButton.SetActive(pageIndex < pages.Length - 1);
		previousButton.SetActive(pageIndex > 0);
	}

	void OnDestroy() {
		UICamera.onScreenResize -= ScreenSizeChanged;
	}

	private void ScreenSizeChanged() {
		AdjustTutorialPage();
	}
}
