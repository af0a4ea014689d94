/*
 * Drives the in-game HUD and player input. Each frame, Update turns arrow-sprite presses under the
 * UI camera, keyboard keys, joystick axes or touch swipes into a Flip on the selected player or a
 * camera rotation, with moves taken relative to the camera's facing. Button callbacks toggle
 * pause, start the restart vortex, open the quit and time-attack dialogs, and load scenes after
 * the click sound through WaitForSFX. The static isRestartPressed flag and the GameMaster pause
 * and end flags gate all input, while ShowGUI and SetActive decide which HUD groups are visible
 * for the current mode.
 */
using UnityEngine;
using System.Collections;

public class GUIMaster : MonoBehaviour
{
	/// <summary>
	/// Static flag set by OnRestartClick. Update ignores all input while it is set, and Start reads
	/// it and then clears it.
	/// </summary>
	public static bool isRestartPressed;

	public AudioClip clickButtonSFX;
	public AudioClip rotateButtonSFX;

	public UILabel timerLabel;
	public UILabel movesLabel;
	public UISprite pauseSprite;
	public GameObject loading;
	public GameObject top;
	public GameObject topRight;
	public GameObject topLeft;
	public GameObject center;
	public GameObject bottom;
	public GameObject bottomRight;
	public GameObject bottomLeft;
	public GameObject pause;
	public GameObject helpSprite;
	public GameObject normalMode;
	public GameObject timeAttackRestartSprite;
	public GameObject quitConfirmation;
	public GameObject timeAttackDialogue;
	public GameObject timeOut;
	public GameObject fadeSprite;

	/// <summary>
	/// Kind of the last player input, either a roll or a camera rotation.
	/// </summary>
	internal TriggeredButton triggeredButton;

	internal AudioSource myAudio;
	/// <summary>
	/// True while the quit confirmation is open. OnPauseClick does nothing while it is set.
	/// </summary>
	internal bool isHomePressed;

	/// <summary>
	/// Name of the collider last hit under the UI camera. Only the four arrow sprite names trigger
	/// a move.
	/// </summary>
	string pressedButtonName;
	/// <summary>
	/// X of the point where the current touch began. lastTouchPositionX follows the latest Moved
	/// position.
	/// </summary>
	float currentTouchPositionX;
	float lastTouchPositionX;

	// Initialize script without SerializeField
	public void Initialize ()
	{
		if (!myAudio) myAudio = GetComponent<AudioSource>();
	}

	void Start ()
	{
		ShowGUI(true);

		// A fresh time attack level starts the attack timer and shows the running move total. This
		// is skipped right after a restart.
		if (!isRestartPressed && TimeAttackMode.isTimeAttackMode)
		{
			GameMaster.instance.timeAttackMode.runAttackTimer = true;
			instance.movesLabel.text = TimeAttackMode.TotalMoves.ToString(); // For Time Attack Mode
		}

		isRestartPressed = false;
	}

	void Update ()
	{
		// No input is handled while the game is paused, ended or restarting.
		if (GameMaster.instance.isGamePaused || GameMaster.instance.isGameEnded || isRestartPressed) return;

		// A held button repeats every frame. Flip ignores calls while a roll is in progress, so
		// holding an arrow chains rolls one after another.
		if (UICamera.lastHit.collider != null && Input.GetMouseButton(0)) // 0: left mouse button
		{
			pressedButtonName = UICamera.lastHit.collider.name;
			
			// Input control with GUI buttons
			if (pressedButtonName == "UpArrowSprite")
			{
				// The camera's forward vector is what reaches Flip, so up means away from the
				// viewer whatever the camera's rotation.
				OnDirectionClick(CameraController.instance.myTransform.forward.normalized, Vector3.forward);
			}
			else if (pressedButtonName == "DownArrowSprite")
			{
				OnDirectionClick(-CameraController.instance.myTransform.forward.normalized, -Vector3.forward);
			}
			else if (pressedButtonName == "RightArrowSprite")
			{
				OnDirectionClick(CameraController.instance.myTransform.right.normalized, Vector3.right);
			}
			else if (pressedButtonName == "LeftArrowSprite")
			{
				OnDirectionClick(-CameraController.instance.myTransform.right.normalized, -Vector3.right);
			}
		}
		else // Keyboard - Joystick - Swipe Inputs
		{
			int swipeDirection;
			// Swipes are read every frame, before any key is checked, using a threshold of 50
			// pixels.
			GetSwipeDirection(50f, out swipeDirection);

			// For keyboard input
			if (Input.GetButton("KeyboardUp") || Input.GetAxis("JoystickY") < -0.25f)
			{
				OnDirectionClick(CameraController.instance.myTransform.forward.normalized, Vector3.forward);
			}
			else if (Input.GetButton("KeyboardDown") || Input.GetAxis("JoystickY") > 0.25f)
			{
				OnDirectionClick(-CameraController.instance.myTransform.forward.normalized, -Vector3.forward);
			}
			else if (Input.GetButton("KeyboardRight") || Input.GetAxis("JoystickX") > 0.25f)
			{
				OnDirectionClick(CameraController.instance.myTransform.right.normalized, Vector3.right);
			}
			else if (Input.GetButton("KeyboardLeft") || Input.GetAxis("JoystickX") < -0.25f)
			{
				OnDirectionClick(-CameraController.instance.myTransform.right.normalized, -Vector3.right);
			}
			else if (Input.GetButtonDown("KeyboardNextPlayer") || Input.GetButtonDown("JoystickNextPlayer"))
			{
				OnNextPlayerClick();
			}
			else
			{
				// Camera rotation is only started when the camera is neither moving nor rotating.
				// A right-rotate input passes -1.
				if ((Input.GetButtonDown("KeyboardRotateRight") || swipeDirection == 1 || Input.GetButtonDown("JoystickRotateRight")) &&
					!CameraController.instance.isMoving && !CameraController.instance.isRotating)
				{
					OnRotateClick(-1);
				}
				else if ((Input.GetButtonDown("KeyboardRotateLeft") || swipeDirection == -1 || Input.GetButtonDown("JoystickRotateLeft")) &&
					!CameraController.instance.isMoving && !CameraController.instance.isRotating)
				{
					OnRotateClick(1);
				}
				else if (Input.GetKeyDown(KeyCode.Escape)) // Show quit dialogue
				{
					// Do not want to show OnHomeClick's quit dialogue when timer is on last 5 seconds
					if (TimeAttackMode.isTimeAttackMode && TimeAttackMode.timeAttackSpan.TotalSeconds < 5) return;

					// Only normal mode pauses behind the quit dialog. In time attack mode
					// isGamePaused is left unchanged.
					if (!TimeAttackMode.isTimeAttackMode)
					{
						GameMaster.instance.isGamePaused = true;
					}

					ShowGUI(false);

					isHomePressed = true;

					quitConfirmation.SetActive(true);
				}
			}
		}
	}

	// Get touch swipe direction depends on current touch position
	// default swipe direction is 0 (which means do nothing)
	void GetSwipeDirection (float swipeThreshold, out int swipeDirection)
	{
		swipeDirection = 0;

		if (Input.touchCount > 0)
		{
			// Only the first touch is read.
			Touch touch = Input.GetTouch(0);

			switch (touch.phase)
			{
				case TouchPhase.Began:
					currentTouchPositionX = touch.position.x;
					lastTouchPositionX = touch.position.x;
					break;
				case TouchPhase.Moved:
					lastTouchPositionX = touch.position.x;
					break;
				case TouchPhase.Ended:
					// The ending position is taken from the last Moved phase, not from the Ended
					// touch. For example, a touch beginning at x 200 and last moving to 300 gives
					// -100, so the direction is 1, which rotates the camera with -1. A drift
					// within 50 pixels gives 0.
					float swipeDif = currentTouchPositionX - lastTouchPositionX;

					if (swipeDif < -swipeThreshold) swipeDirection = 1;
					else if (swipeDif > swipeThreshold) swipeDirection = -1;
					break;
			}
		}
	}

	// Called by PauseSprite
	public void OnPauseClick ()
	{
		// Pause is ignored while the quit confirmation is open.
		if (isHomePressed) return;

		if (myAudio.isPlaying) myAudio.Stop();

		PlayOneShot(clickButtonSFX);

		if (GameMaster.instance.isGamePaused)
		{
			pauseSprite.spriteName = "PauseSprite";
			CameraController.instance.myAudio.volume = 1f;
			GameMaster.instance.isGamePaused = false;
			GameMaster.instance.PauseParticles();
			pause.SetActive(false);
			// On resume every normal-mode child is shown again, except that HelpSprite is left as
			// it is outside the tutorial.
			SetActive(normalMode.transform, string.Empty, true);

			topLeft.SetActive(true);
			top.SetActive(true);

			CameraController.instance.blur.enabled = false;
		}
		else
		{
			pauseSprite.spriteName = "PlaySprite";
			// Pausing lowers the camera's music to a quarter of its volume.
			CameraController.instance.myAudio.volume = 0.25f;
			GameMaster.instance.isGamePaused = true;
			GameMaster.instance.PauseParticles();
			pause.SetActive(true);
			// Every normal-mode control except PauseSprite is hidden, so the player can still
			// press it to resume.
			SetActive(normalMode.transform, "PauseSprite", false);

			topLeft.SetActive(false);
			top.SetActive(false);

			CameraController.instance.blur.enabled = true;
		}
	}

	public void OnNextPlayerClick ()
	{
		if (myAudio.isPlaying) myAudio.Stop();
		// Switches to whatever player GetNextPlayerController returns. No click sound is played.
		GameMaster.instance.SelectPlayer(GameMaster.instance.GetNextPlayerController(), true);
	}

	// Called by RestartSprite
	public void OnRestartClick ()
	{
		if (myAudio.isPlaying) myAudio.Stop();

		PlayOneShot(clickButtonSFX);

		// Each player stops taking moves while the restart vortex runs.
		foreach (PlayerController player in GameMaster.instance.playerControllers)
		{
			player.canControl = false;
		}

		CameraController camera = CameraController.instance;
		camera.canRestart = true;
		camera.vortex.angle = 1000;
		camera.vortex.center = new Vector2(-1, 0.5f);
		camera.vortex.enabled = true;
		camera.lerpVortex = true;
		camera.myAudio.volume = 1;

		ShowGUI(false);

		// The restart sound is only played when sound is not muted, after a delay of 0.25 s.
		if (!AudioMaster.isSoundMute)
		{
			camera.startingMusicAudio.clip = camera.vortexRestartSFX;
			camera.startingMusicAudio.mute = false;
			camera.startingMusicAudio.PlayDelayed(0.25f);
		}

		if (TimeAttackMode.isTimeAttackMode)
		{
			GameMaster.instance.timeAttackMode.runAttackTimer = false; // Stop timer when restart pressed
		}

		instance.triggeredButton = TriggeredButton.Directions;
		isRestartPressed = true;
	}

	public void RestartLevel ()
	{
		GameMaster.instance.Restart();

		// For time attack mode
		if (!TimeAttackMode.isTimeAttackMode)
		{
			// Time attack keeps its running move count and clock across a restart, so the labels
			// are only reset in normal mode.
			instance.movesLabel.text = "0";
			instance.timerLabel.text = "00:00:00";
		}
	}

	// Called by HomeSprite
	public void OnHomeClick ()
	{
		// Ignored while paused, so the quit dialog cannot open over the pause menu.
		if (GameMaster.instance.isGamePaused) return;

		ShowGUI(false);

		isHomePressed = true;

		if (myAudio.isPlaying) myAudio.Stop();

		PlayOneShot(clickButtonSFX);

		GameMaster.instance.isGamePaused = true;

		quitConfirmation.SetActive(true);
	}

	// Called by rotate inputs
	void OnRotateClick (int rotateDirection)
	{
		if (myAudio.isPlaying) myAudio.Stop();

		myAudio.PlayOneShot(rotateButtonSFX);

		// The rotate sound is played before this check, so it is heard even when the component is
		// disabled.
		if (!enabled) return;
		if (CameraController.instance.isRotating) return;

		triggeredButton = TriggeredButton.Rotate;
		// The coroutine is started on the CameraController, so it runs on that object.
		CameraController.instance.StartCoroutine(CameraController.instance.RotateAround(rotateDirection, false));
	}

	public void OnDirectionClick (Vector3 cameraDirection, Vector3 inputDirection)
	{
		// Rolls are ignored while the camera orbits or rotates, so the camera-relative direction
		// is stable when it is read.
		if(!enabled || CameraController.instance.isOrbiting || CameraController.instance.isRotating) return;

		triggeredButton = TriggeredButton.Directions;

		GameMaster.instance.selectedPlayerController.Flip(cameraDirection);
	}

	// Called by YesSprite
	public void OnYesClick ()
	{
		if (myAudio.isPlaying) myAudio.Stop();

		PlayOneShot(clickButtonSFX);

		// Loading waits for the length of the click clip so that the sound finishes first.
		StartCoroutine(WaitForSFX("Main Menu", clickButtonSFX.length, true));
	}

	// Called by NoSprite
	public void OnNoClick ()
	{
		ShowGUI(true);

		isHomePressed = false;

		if (myAudio.isPlaying) myAudio.Stop();
		
		PlayOneShot(clickButtonSFX);

		GameMaster.instance.isGamePaused = false;

		quitConfirmation.SetActive(false);
	}

	// Called by YesSprite in time attack mode
	public void OnTimeAttackYesClick ()
	{
		if (myAudio.isPlaying) myAudio.Stop();

		PlayOneShot(clickButtonSFX);
		// The time attack state is reset before Level 1 is loaded again.
		TimeAttackMode.HardReset();

		StartCoroutine(WaitForSFX("Level 1", clickButtonSFX.length, true));
	}

	// Called by NoSprite in time attack mode
	public void OnTimeAttackNoClick ()
	{
		if (myAudio.isPlaying) myAudio.Stop();

		PlayOneShot(clickButtonSFX);

		StartCoroutine(WaitForSFX("Main Menu", clickButtonSFX.length, true));
	}

	IEnumerator WaitForSFX (string levelName, float seconds, bool showLoading)
	{
		if (showLoading)
		{
			// The camera, HUD and any open dialogs are hidden and the loading screen is shown
			// before the wait.
			CameraController.instance.camera.enabled = false;
			ShowGUI(false);
			if (quitConfirmation.activeSelf) quitConfirmation.SetActive(false);
			if (timeAttackDialogue.activeSelf) timeAttackDialogue.SetActive(false);
			loading.SetActive(true);
		}

		CameraController.instance.myAudio.Stop();

		// Application.LoadLevel replaces the scene only after the wait.
		yield return new WaitForSeconds(seconds);
		Application.LoadLevel(levelName);
	}

	/// <summary>
	/// Deactivates each direct child of parent. Deeper descendants are not touched.
	/// </summary>
	void DisableChildren (Transform parent)
	{
		foreach (Transform child in parent)
		{
			child.gameObject.SetActive(false);
		}
	}

	public void ShowGUI (bool show)
	{
		top.SetActive(show);
		topRight.SetActive(show);
		topLeft.SetActive(show);

		// In time attack mode the normal-mode controls are always hidden, and otherwise the
		// time-attack restart sprite is; the current mode's own controls follow show.
		if (TimeAttackMode.isTimeAttackMode)
		{
			normalMode.SetActive(false);
			timeAttackRestartSprite.SetActive(show);
		}
		else // Normal Mode
		{
			normalMode.SetActive(show);
			timeAttackRestartSprite.SetActive(false);
		}
	}

	// A parent can have multiple children (transform.childCount)
	// Set their activation status (true or false) if their name not matched with exception name
	// Used by PauseSprite
	void SetActive (Transform parent, string exception, bool active)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			GameObject child = parent.GetChild(i).gameObject;

			if (child.name != exception)
			{
				// When activating outside the tutorial, HelpSprite is skipped rather than shown.
				if (child.name == "HelpSprite" && active && !LevelStart.isTutorial)
				{
					continue;
				}

				child.SetActive(active);
			}
		}
	}

	/// <summary>
	/// Unlike AudioSource.PlayOneShot, this replaces the source's clip and restarts it, so a new
	/// click cuts off the previous sound. The AudioSource is fetched lazily, so this works even
	/// before Initialize.
	/// </summary>
	public void PlayOneShot (AudioClip clip)
	{
		if (!myAudio) myAudio = GetComponent<AudioSource>();

		myAudio.clip = clip;
		myAudio.Play();
	}

	public enum TriggeredButton
	{
		Directions, Rotate
	};

	public static GUIMaster instance = null;
}
