/*
 * Runs one level. At Start it enables only the selected player and zeroes the counters. In Level
 * Bonus 3 it also saves the floor colors. Each unpaused frame it checks the goals, advances the
 * timer and handles click selection. GoalTrigger raises and lowers GoalsActivated. Once that count
 * reaches 3 and the selected player is not flipping, CheckTargets freezes the players and sets the
 * ended state. EndGame counts players off, and the third call saves progress and loads the score,
 * next-level or time-attack table scene. Restart puts players, floors, counters and the starting
 * selection back.
 */
using System.Collections;
using System;
using UnityEngine;

public class GameMaster : MonoBehaviour
{
	/// <summary>
	/// Divisors for the time-attack score in CalculatePercentage: moves are divided by
	/// topAttackMoves and seconds by topAttackTime.
	/// </summary>
	private const float topAttackTime = 1200;
	private const int topAttackMoves = 1961;

	public static GameMaster instance;

	[HideInInspector]
	public Transform[] goalsParticleEmitters = new Transform[3];
	[HideInInspector]
	public PlayerController[] playerControllers = new PlayerController[3];

	// Floors stuff
	private Floor[] floors = new Floor[0];
	private Floor.ColorType[] floorColorTypes = new Floor.ColorType[0];

	/// <summary>
	/// topMoves is the move count that scores exactly 100 outside time attack; topTime is only
	/// tested against zero.
	/// </summary>
	public float topTime;
	public int topMoves;

	public GameObject timeAttackUnlocked;

	public PlayerController selectedPlayerController;

	public AudioClip selectPlayerSFX;
	public AudioClip levelCompletedSFX;
	public AudioClip timeAttackUnlockedSFX;

	public Transform endMiddleGoal;
	public LayerMask laserLayerMask;
	public LayerMask playerLayerMask;
	public LayerMask walkableLayerMask;
	public bool supportLasers = false;

	[HideInInspector]
	internal TimeAttackMode timeAttackMode;

	[HideInInspector]
	internal TimeSpan timer;
	private AudioSource myAudio;

	[HideInInspector]
	internal bool runTimer;

	[HideInInspector]
	internal bool isGameEnded;

	[HideInInspector]
	internal bool isGamePaused;

	[HideInInspector]
	internal bool isGameStarted;

	private int playersOff;
	private int playerMoves;
	private int goalsActivated;

	private PlayerController lastPlayerController;
	private PlayerController startedPlayerController;

	/// <summary>
	/// The three counters are written only through VariableHider.SetVariable and read only through
	/// GetVariable, including in Start and Restart; the backing fields are never read raw.
	/// </summary>
	public int PlayerMoves
	{
		get { return VariableHider.GetVariable(playerMoves); }
		set { playerMoves = VariableHider.SetVariable(value); }
	}

	public int GoalsActivated
	{
		get { return VariableHider.GetVariable(goalsActivated); }
		set { goalsActivated = VariableHider.SetVariable(value); }
	}

	public int PlayersOff
	{
		get { return VariableHider.GetVariable(playersOff); }
		set { playersOff = VariableHider.SetVariable(value); }
	}

	private void Start()
	{
		// Saves each floor's starting color by index so Restart can put it back; the empty-array
		// check keeps the saved copy from being retaken.
		if (Application.loadedLevelName == "Level Bonus 3" && floors.Length == 0)
		{
			floors = FindObjectsOfType<Floor>();
			floorColorTypes = new Floor.ColorType[floors.Length];

			for (int i = 0; i < floors.Length; i++)
			{
				floorColorTypes[i] = floors[i].colorType;
			}
		}

		myAudio = audio;
		TimeAttackMode tamMode = GetComponent<TimeAttackMode>();

		// timeAttackMode stays null when the component is absent, and both CheckTargets and
		// EndGame branch on that.
		if (tamMode)
		{
			timeAttackMode = tamMode;
		}

		for (int i = 0; i < playerControllers.Length; i++)
		{
			PlayerController pc = playerControllers[i];
			pc.enabled = pc == selectedPlayerController;
		}

		playersOff = VariableHider.SetVariable(0);
		playerMoves = VariableHider.SetVariable(0);
		goalsActivated = VariableHider.SetVariable(0);
		isGameStarted = true;
		isGameEnded = false;
		runTimer = false;
		selectedPlayerController.renderer.material.SetTexture("_Illum", selectedPlayerController.selected);
		// Restart reselects this first player; lastPlayerController is left null here, so the
		// first SelectPlayer call always goes through.
		startedPlayerController = selectedPlayerController;

		CameraController.instance.target = selectedPlayerController.transform;
	}

	private void Update()
	{
		if (isGamePaused)
		{
			return;
		}

		// Once ended, the camera keeps following its target while its music volume drops 0.01 per
		// frame, from 1 to 0 in 100 frames; goal checks, timer and input stop.
		if (isGameEnded)
		{
			CameraController.instance.UpdateCamera();
			CameraController.instance.myAudio.volume -= 0.01f;
			return;
		}

		// Started every frame, but it acts only once three goals are active, and it sets
		// isGameEnded before its first yield, so the return above keeps it from starting again.
		StartCoroutine(CheckTargets());

		if (runTimer)
		{
			RunTimer(true);
		}

		CheckPlayerInputs();
	}

	public void Restart()
	{
		for (int i = 0; i < playerControllers.Length; i++)
		{
			playerControllers[i].Reset();
		}

		if (Application.loadedLevelName == "Level 21")
		{
			// Level 21 restarts with the first player already inside a laser and its laser sound
			// disarmed.
			playerControllers[0].canPlayLaserSFX = false;
			playerControllers[0].isInsideLaser = true;
		}

		if (Application.loadedLevelName == "Level Bonus 3")
		{
			for (int i = 0; i < floors.Length; i++)
			{
				// Restores the saved color and repaints the material to match; a ColorType outside
				// the five cases keeps its current material color.
				floors[i].colorType = floorColorTypes[i];

				if (floors[i].renderer)
				{
					switch (floors[i].colorType)
					{
						case Floor.ColorType.Red:
							floors[i].renderer.material.color = Color.red;
							break;
						case Floor.ColorType.Green:
							floors[i].renderer.material.color = Color.green;
							break;
						case Floor.ColorType.Blue:
							floors[i].renderer.material.color = Color.blue;
							break;
						case Floor.ColorType.White:
							floors[i].renderer.material.color = Color.white;
							break;
						case Floor.ColorType.Black:
							floors[i].renderer.material.color = Color.black;
							break;
					}
				}
			}
		}

		// false skips the selection sound; SelectPlayer returns early if this player is already
		// the last selected, and the next statement then gives the selected player its normal
		// _Illum texture.
		SelectPlayer(startedPlayerController, false);
		selectedPlayerController.renderer.material.SetTexture("_Illum",
		                                                       selectedPlayerController.normal);
		// With the timer zeroed and runTimer cleared, the clock stays stopped until runTimer is
		// set again.
		timer = TimeSpan.Zero;
		playerMoves = VariableHider.SetVariable(0);
		goalsActivated = VariableHider.SetVariable(0);
		playersOff = VariableHider.SetVariable(0);
		instance.runTimer = false;
		CameraController.instance.target = selectedPlayerController.myTransform;
	}

	private void CheckPlayerInputs()
	{
		// A left click selects only when restart is not pressed, the selected player is not
		// flipping, UICamera's last hit had no collider and the camera is not rotating; the ray
		// reaches 100 units against playerLayerMask only.
		if (Input.GetMouseButtonDown(0) && !GUIMaster.isRestartPressed &&
		    !selectedPlayerController.isFlipping && UICamera.lastHit.collider == null && !CameraController.instance.isRotating)
		{
			RaycastHit hit;
			Ray ray = CameraController.instance.camera.ScreenPointToRay(Input.mousePosition);

			if (Physics.Raycast(ray, out hit, 100, playerLayerMask))
			{
				SelectPlayer(hit.transform.GetComponent<PlayerController>(), true);
			}
		}
	}

	public void PauseParticles()
	{
		// Reads isGamePaused, so call it after changing that flag; each goal emitter is paused or
		// played together with its children.
		for (int i = 0; i < goalsParticleEmitters.Length; i++)
		{
			Transform goalParticleEmitter = goalsParticleEmitters[i];

			if (isGamePaused)
			{
				goalParticleEmitter.GetComponent<ParticleSystem>().Pause(true);
			}
			else
			{
				goalParticleEmitter.GetComponent<ParticleSystem>().Play(true);
			}
		}
	}

	public void SelectPlayer(PlayerController newPlayerController, bool playAudio)
	{
		// Reselecting the current player does nothing, so the sound does not replay.
		if (lastPlayerController == newPlayerController)
		{
			return;
		}

		GUIMaster.instance.triggeredButton = GUIMaster.TriggeredButton.Directions;
		lastPlayerController = newPlayerController;
		selectedPlayerController = newPlayerController;
		CameraController.instance.target = selectedPlayerController.transform;

		// Every controller is visited, so the previous selection loses its highlight and is
		// disabled in the same pass.
		for (int i = 0; i < playerControllers.Length; i++)
		{
			PlayerController pc = playerControllers[i];

			if (pc == selectedPlayerController)
			{
				pc.renderer.material.SetTexture("_Illum", pc.selected);
				pc.enabled = true;
			}
			else
			{
				pc.renderer.material.SetTexture("_Illum", pc.normal);
				pc.enabled = false;
			}
		}

		if (playAudio)
		{
			myAudio.PlayOneShot(selectPlayerSFX);
		}
	}

	public PlayerController GetNextPlayerController()
	{
		PlayerController nextPlayerController = null;

		// Wraps around: with three controllers and the third selected, 2 + 1 reaches the length
		// and the first is returned; if the selection is not in the array the result is null.
		for (int i = 0; i < playerControllers.Length; i++)
		{
			if (selectedPlayerController == playerControllers[i])
			{
				if (i + 1 >= playerControllers.Length)
				{
					nextPlayerController = playerControllers[0];
				}
				else
				{
					nextPlayerController = playerControllers[i + 1];
				}
			}
		}

		return nextPlayerController;
	}

	private IEnumerator CheckTargets()
	{
		if (GoalsActivated == 3 && !selectedPlayerController.isFlipping)
		{
			if (!TimeAttackMode.isTimeAttackMode && Application.loadedLevelName == "Level 30")
			{
				timeAttackUnlocked.SetActive(true);
				myAudio.PlayOneShot(timeAttackUnlockedSFX);
			}

			GUIMaster.instance.enabled = false;
			CameraController.instance.target = endMiddleGoal;
			CameraController.instance.distance = 4;

			if (timeAttackMode)
			{
				timeAttackMode.enabled = false;
			}

			// Zeroing the count and setting isGameEnded before the yield stops later frames from
			// repeating this sequence.
			GoalsActivated = 0;
			isGameEnded = true;

			GUIMaster.instance.ShowGUI(false);
			selectedPlayerController.renderer.material.SetTexture("_Illum",
			                                                       selectedPlayerController.normal);

			// Players are frozen and animated 1.7 s after the goals complete; the completion sound
			// follows 0.3 s later, 2 s in total.
			yield return new WaitForSeconds(1.7f);

			foreach (PlayerController playerController in playerControllers)
			{
				playerController.enabled = false;
				playerController.canControl = false;
				playerController.animation.Play();
			}

			StartCoroutine(PlayLevelCompletedSFX());
		}
	}

	private IEnumerator PlayLevelCompletedSFX()
	{
		yield return new WaitForSeconds(0.3f);
		myAudio.PlayOneShot(levelCompletedSFX);
	}

	public IEnumerator EndGame()
	{
		// Each call counts one player off; only the call that brings the count to exactly 3
		// finishes the level.
		PlayersOff++;

		if (PlayersOff == 3)
		{
			string currentLevelName = Application.loadedLevelName;

			// Get level index
			int.TryParse(currentLevelName.Replace("Level ", string.Empty), out int currentLevelIndex);

			// Get next level name
			string nextLevelName = "Level " + (currentLevelIndex + 1);

			// Get percentage
			float percentage = CalculatePercentage();

			if (!timeAttackMode)
			{
				string percentageKeyName = currentLevelName + " Percentage";

				// The stored best is replaced only by a higher percentage, and 0 is assumed when
				// no key exists.
				float lastPercentage = EncryptedPlayerPrefs.HasKey(percentageKeyName) ?
					EncryptedPlayerPrefs.GetFloat(percentageKeyName) : 0;

				// Check percentage and refresh key
				if (lastPercentage < percentage)
				{
					EncryptedPlayerPrefs.SetFloat(percentageKeyName, percentage);
				}

				// Unlock next level
				if (currentLevelIndex != 30)
				{
					// Any index but 30 unlocks nextLevelName by storing 1 under its State key;
					// level 30 stores Game Completed instead.
					EncryptedPlayerPrefs.SetInt(nextLevelName + " State", 1);
				}
				else
				{
					EncryptedPlayerPrefs.SetInt("Game Completed", 1);
				}

				ScoreTable.currentLevelName = currentLevelName;
				ScoreTable.nextLevelName = nextLevelName;
				// Times show as two-digit hours, minutes and seconds, so 75.456 s gives 00:01:15;
				// the double keeps seconds rounded to two decimals, 75.46.
				ScoreTable.currentTime = string.Format("{0:00}:{1:00}:{2:00}", timer.Hours, timer.Minutes, timer.Seconds);
				ScoreTable.currentMoves = PlayerMoves.ToString();
				ScoreTable.currentDoubleTime = double.Parse(timer.TotalSeconds.ToString("F2"));
				ScoreTable.percentage = percentage;

				yield return new WaitForSeconds(0.1f);
				Application.LoadLevel("Score Table");
			}
			else
			{
				yield return new WaitForSeconds(0.1f);

				// In time attack every level but 30 goes straight to the next level with no score
				// screen.
				if (currentLevelIndex != 30)
				{
					Application.LoadLevel(nextLevelName);
				}
				else
				{
					ScoreTable.currentLevelName = currentLevelName;
					ScoreTable.nextLevelName = nextLevelName;

					// Time spent is the start time minus what remains on the time-attack clock: a
					// 00:20:00 start with 00:05:30 left gives 00:14:30.
					TimeSpan startTime = new TimeSpan(TimeAttackMode.Hours, TimeAttackMode.Minutes, TimeAttackMode.Seconds);
					TimeSpan timeSpent = startTime.Subtract(TimeAttackMode.timeAttackSpan);

					ScoreTable.currentTime = string.Format("{0:00}:{1:00}:{2:00}", timeSpent.Hours,
					                                        timeSpent.Minutes, timeSpent.Seconds);

					ScoreTable.currentMoves = TimeAttackMode.TotalMoves.ToString();
					ScoreTable.currentDoubleTime = double.Parse(timeSpent.TotalSeconds.ToString("F2"));
					ScoreTable.percentage = percentage;
					Application.LoadLevel("TimeAttack Table");
				}
			}
		}
	}

	private void RunTimer(bool run)
	{
		if (run)
		{
			// Each running frame adds Time.deltaTime and refreshes the GUI label.
			timer = timer.Add(TimeSpan.FromSeconds(Time.deltaTime));
			GUIMaster.instance.timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timer.Hours, timer.Minutes, timer.Seconds);
		}
		else
		{
			timer = TimeSpan.FromSeconds(0);
		}
	}

	public float CalculatePercentage()
	{
		float percentage = 0;

		if (!TimeAttackMode.isTimeAttackMode)
		{
			// topMoves 20 with 25 moves gives 80, and with 15 moves 133.3 is clamped to 100; zero
			// moves divides to infinity, which is clamped to 100 too.
			percentage = topMoves == 0 ? 100 : (float) topMoves / PlayerMoves * 100;

			if (percentage > 100)
			{
				percentage = 100;
			}
		}
		else
		{
			TimeSpan startTime = new TimeSpan(TimeAttackMode.Hours, TimeAttackMode.Minutes, TimeAttackMode.Seconds);
			TimeSpan timeSpent = startTime.Subtract(TimeAttackMode.timeAttackSpan);

			// Each ratio is 1 at its reference value and the score is 200 over their sum: 1961
			// moves in 1200 s scores 100, and 3922 moves in 2400 s scores 50. A zero topMoves or
			// topTime puts 100 in that ratio.
			float movesPercentage = topMoves == 0 ? 100 : (float) TimeAttackMode.TotalMoves / topAttackMoves;
			float timePercentage = topTime == 0 ?  100 : (float) timeSpent.TotalSeconds / topAttackTime;
			percentage = 200 / (movesPercentage + timePercentage);

			if (percentage > 100)
			{
				percentage = 100;
			}
		}

		// Rounds to two decimals through text, so 83.3333 becomes 83.33.
		return float.Parse(percentage.ToString("F2"));
	}

	public float CalculateStars(float percentage)
	{
		if (percentage == 0)
		{
			return 0;
		}

		// Maps 0 to 100 percent onto 0 to 3 stars, so 80 gives 2.4.
		return float.Parse((3 * percentage / 100).ToString("F2"));
	}
}
