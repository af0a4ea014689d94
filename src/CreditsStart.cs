/*
 * Runs the credits scene: Awake destroys any leftover "Music" object, Update then alternates two
 * pages of credit text every changeTime seconds while loadingLabel is hidden, and the back arrow
 * plays a click and loads the main menu once it has sounded.
 */
using UnityEngine;
using System.Collections;

public class CreditsStart : MonoBehaviour 
{
	public UILabel loadingLabel, graphicsTitleLabel, graphicsLabel, programmingTitleLabel, programmingLabel, audioTitleLabel, audioLabel;
	public UISprite audioSprite;
	public AudioClip clickButtonSFX;
	public float changeTime = 1.0f;
	bool isInCoroutine;
	AudioSource myAudio;
	Transform myTransform;

	void Awake ()
	{
		myTransform = transform;
		GameObject music = GameObject.Find ("Music");
		
		if (music)
			Destroy (music);

		myAudio = audio;
	}

	void Update ()
	{
		if (loadingLabel.enabled)
			return;

		// isInCoroutine lets only one ShowCredits run at a time, so each page stays up for
		// changeTime.
		if (isInCoroutine)
			return;

		StartCoroutine (ShowCredits ());
	}

	IEnumerator ShowCredits ()
	{
		isInCoroutine = true;
		yield return new WaitForSeconds (changeTime);

		// The audio label's visibility marks the current page: visible switches to the second page
		// and hides the audio row, hidden restores the first.
		if (audioLabel.enabled)
		{
			graphicsTitleLabel.text = "Excutive Producer";
			graphicsLabel.text = "   Jordan Pike & Casey Lund   ";
			programmingTitleLabel.text = "Buisness Manager";
			programmingLabel.text = "    Casey Lund    ";
			audioTitleLabel.enabled = false;
			audioLabel.enabled = false;
			audioSprite.enabled = false;
		} 
		else
		{
			graphicsTitleLabel.text = "Graphics & Level Design";
			graphicsLabel.text = "Jordan Pike & Morgan Reed";
			programmingTitleLabel.text = "Programming";
			programmingLabel.text = "Jordan Pike";
			audioTitleLabel.text = "Music & Sound Design";
			audioLabel.text = "Sam Ortiz";
			audioTitleLabel.enabled = true;
			audioLabel.enabled = true;
			audioSprite.enabled = true;
		}

		isInCoroutine = false;
	}

	public void OnArrowBackClick ()
	{
		if (myAudio.isPlaying)
			myAudio.Stop ();

		myAudio.PlayOneShot (clickButtonSFX);	
		StartCoroutine (WaitForSFX ("Main Menu"));
	}

	IEnumerator WaitForSFX (string levelName)
	{
		loadingLabel.enabled = true;
		DisableChildren (myTransform);
		DisableChildren (loadingLabel.transform);
		// Waiting the click clip's length lets it finish before the scene changes; the enabled
		// loadingLabel also stops Update from cycling pages.
		yield return new WaitForSeconds (clickButtonSFX.length);
		Application.LoadLevel (levelName);
	}

	void DisableChildren (Transform parent)
	{
		foreach (Transform child in parent)
			child.gameObject.SetActive (false);
	}
}
