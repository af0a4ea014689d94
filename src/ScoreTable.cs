/*
 * Runs an end-of-level score panel. Start caches the tab labels, sizes the table to the screen,
 * and starts LaunchSequence. LaunchSequence reveals the time, moves and percentage tabs one after
 * another, then SetPercentage counts the percentage up and shows the navigation buttons. Every
 * button handler stops the audio, plays the click clip, and loads a scene once that clip's length
 * has passed. The static fields hold the level names and results, and they keep their values
 * across scene loads.
 */
using UnityEngine;
using System.Collections;

public class ScoreTable : MonoBehaviour {

	public AudioClip clickButtonSFX;
	public AudioClip percentageCounterSFX;
	public AudioClip tabAppearSFX;

	public GameObject levelSelectionButton;
	public GameObject restartLevelButton;
	public GameObject nextLevelButton;
	public GameObject homeButton;

	public GameObject timeSprite;
	public GameObject movesSprite;
	public GameObject percentageSprite;

	public static string currentLevelName;
	public static string nextLevelName;

	public static float percentage;

	// Player info input
	public UIInput inputField;
	public GameObject loading;
	public UISprite background;
	public UISprite tableBackground;
	public UISprite tableForground;
	public BoxCollider submitCollider;
	public UILabel submitLabel;

	private UILabel timeLabel;
	private UILabel movesLabel;
	private UILabel percentageLabel;

	private AudioSource myAudio;
	private GameObject myGameObject;

	private float currentPercentage;
	public float percentageSpeed = 1f;

	// Use this for initialization
	void Start () {
		myGameObject = gameObject;
		myAudio = audio;

		// Each tab sprite must have a UILabel on its first child.
		timeLabel = timeSprite.transform.GetChild(0).GetComponent<UILabel>();
		movesLabel = movesSprite.transform.GetChild(0).GetComponent<UILabel>();
		percentageLabel = percentageSprite.transform.GetChild(0).GetComponent<UILabel>();

		AdjustTable ();

		StartCoroutine (LaunchSequence());
	}

	public void OnRestartClick() {
		// The private PlayOneShot skips playback while anything is playing, so the looping counter
		// clip has to be stopped first or the click would be silent.
		if (myAudio.isPlaying)
			myAudio.Stop();
		PlayOneShot(clickButtonSFX);
		StartCoroutine (WaitForSFX(currentLevelName, clickButtonSFX.length, true));
	}

	public void OnRestartTimeAttackClick() {
		if (myAudio.isPlaying)
			myAudio.Stop();
		PlayOneShot(clickButtonSFX);
		// Time-attack state is reset before Level 1 is loaded.
		TimeAttackMode.HardReset();
		StartCoroutine (WaitForSFX("Level 1", clickButtonSFX.length, true));
	}

	public void OnLevelSelectionClick() {
		if (myAudio.isPlaying)
			myAudio.Stop();
		PlayOneShot(clickButtonSFX);
		StartCoroutine (WaitForSFX("Level Selection", clickButtonSFX.length, true));
	}

	public void OnNextClick() {
		if (myAudio.isPlaying)
			myAudio.Stop();
		PlayOneShot(clickButtonSFX);
		// These level numbers are six apart and start a new row. For example, a next level of
		// "Level 13" sets row 3. Any other name keeps the current row.
		switch(nextLevelName) {
			case "Level 7":
				LevelMaster.currentRow = 2;
				break;
			case "Level 13":
				LevelMaster.currentRow = 3;
				break;
			case "Level 19":
				LevelMaster.currentRow = 4;
				break;
			case "Level 25":
				LevelMaster.currentRow = 5;
				break;
		}
		// The row is saved on every click, even when the switch did not change it.
		EncryptedPlayerPrefs.SetInt("CurrentRow", LevelMaster.currentRow);
		StartCoroutine (WaitForSFX(nextLevelName, clickButtonSFX.length, true));
	}

	public void OnHomeClick() {
		if (myAudio.isPlaying)
			myAudio.Stop();
		PlayOneShot(clickButtonSFX);
		StartCoroutine (WaitForSFX("Main Menu", clickButtonSFX.length, true));
	}

	public void OnSubmitClick () {
		if (myAudio.isPlaying)
			myAudio.Stop();
		PlayOneShot(clickButtonSFX);
		Leaderboard.InitializeLeaderboardService();
		// The typed name is used for both boards. currentMoves goes through double.Parse, which
		// throws if the text is not numeric.
		Leaderboard.SavePlayerScore("PlayerTime", inputField.value, currentDoubleTime);
		Leaderboard.SavePlayerScore("PlayerMoves", inputField.value, double.Parse(currentMoves));
		EncryptedPlayerPrefs.SetString("PlayerName", inputField.value);
		background.enabled = false;
		loading.SetActive(true);
		// Hides the panel the same way WaitForSFX does, but no scene load follows.
		DisableChildren(myGameObject.transform);
	}

	/// <summary>
	/// The submit button is clickable only while the name field is non-empty.
	/// </summary>
	public void OnPlayerType () {
		if (inputField.value.Length > 0) {
			submitCollider.enabled = true;
			submitLabel.color = Color.white;
			submitLabel.effectStyle = UILabel.Effect.Outline;
			submitLabel.effectColor = Color.black;
		}
		else {
			submitCollider.enabled = false;
			submitLabel.color = Color.gray;
			submitLabel.effectStyle = UILabel.Effect.None;	
		}
	}

	IEnumerator WaitForSFX (string levelName, float seconds, bool showLoading) {
		if (showLoading) {
			background.enabled = false;
			loading.SetActive(true);
			DisableChildren(myGameObject.transform);
		}
		yield return new WaitForSeconds(seconds);	
		Application.LoadLevel(levelName);
	}

	/// <summary>
	/// Only direct children are deactivated, and their own children become hidden with them.
	/// </summary>
	void DisableChildren (Transform parent) {
		foreach(Transform t in parent) {	
			t.gameObject.SetActive(false);
		}
	}

	IEnumerator LaunchSequence () {
		yield return new WaitForSeconds(0.15f);
		myAudio.PlayOneShot(tabAppearSFX);
		timeSprite.SetActive(true);
		timeLabel.text = "TIME : " + currentTime;
		yield return new WaitForSeconds(0.1f);
		myAudio.PlayOneShot(tabAppearSFX);
		movesSprite.SetActive(true);
		movesLabel.text = "MOVES : " + currentMoves;
		yield return new WaitForSeconds(0.1f);
		myAudio.PlayOneShot(tabAppearSFX);
		percentageSprite.SetActive(true);
		percentageLabel.text = "SUCCESS : 0%";
		yield return new WaitForSeconds(0.1f);
		StartCoroutine (SetPercentage());
	}

	/// <summary>
	/// The label is updated at least once, even when percentage is 0. For example, with percentage
	/// 2.5 and speed 1, it shows 1.00, 2.00, then clamps to 2.50, with ticks 0.1 s apart.
	/// </summary>
	IEnumerator SetPercentage () {
		bool breakOut = false;

		while (!breakOut) {
			currentPercentage += percentageSpeed;
			if (currentPercentage >= percentage) {
				currentPercentage = percentage;
				breakOut = true;
			}
			percentageLabel.text = "SUCCESS : " + currentPercentage.ToString("F2") + "%";
			myAudio.Stop();
			myAudio.clip = percentageCounterSFX;
			// The counter clip restarts on every tick.
			myAudio.Play();
			yield return new WaitForSeconds(0.1f);
		}
		myAudio.Stop();
		levelSelectionButton.SetActive(true);
		restartLevelButton.SetActive(true);
		// The home button replaces the next button only on Level 30 outside time-attack mode.
		if (currentLevelName != "Level 30" || TimeAttackMode.isTimeAttackMode) { // Si on affiche pas le bouton next sur le dernier niveau en mode normal!
			nextLevelButton.SetActive(true);
		} else {
			homeButton.SetActive(true);
		}
	}

	/// <summary>
	/// Unlike AudioSource.PlayOneShot, this replaces the source's clip and does nothing while audio
	/// is playing.
	/// </summary>
	void PlayOneShot (AudioClip clip) {
		if (!myAudio.isPlaying) {
			myAudio.clip = clip;
			myAudio.Play();	
		}
	}

	void AdjustTable () {
		// Screens wider than 800 px anchor the table at 15%–85%, and narrower ones at 3%–97%.
		if (Screen.width > 800) {
			tableBackground.leftAnchor.Set(0.15f, 0);
			tableBackground.rightAnchor.Set(0.85f, 0);

			tableForground.leftAnchor.Set(0.15f, 0);
			tableForground.rightAnchor.Set(0.85f, 0);
		}
		else {
			tableBackground.leftAnchor.Set(0.03f, 0);
			tableBackground.rightAnchor.Set(0.97f, 0);

			tableForground.leftAnchor.Set(0.03f, 0);
			tableForground.rightAnchor.Set(0.97f, 0);
		}
	}

	public static double currentDoubleTime = 45.65;
	public static string currentTime = "00:05:30";
	public static string currentMoves = "300";
	
}
