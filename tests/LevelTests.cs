/*
 * Drives Level 1 through whole frames. Each test loads or starts the level through
 * Host.sceneLoader and Application.LoadLevel, feeds buttons, keys, axes, touches and clicks
 * through Input, steps Host, and then checks the static singletons GameMaster.instance,
 * GUIMaster.instance and CameraController.instance. The three cubes start at x 0 and z 0, 2 and 4,
 * move 2 units at a time and stand at height 2, and every position check assumes this.
 */
using System;
using UnityEngine;
using Xunit;

public class LevelTests : World
{
	static GUIMaster Gui => GUIMaster.instance;
	static CameraController Cam => CameraController.instance;
	/// <summary>
	/// Vector3's == counts as equal under a squared difference of about 1e-10, so the cube must lie
	/// within about 1e-5 of the grid point.
	/// </summary>
	static bool At(int i, float x, float z) => P(i).transform.position == new Vector3(x, 2, z);
	/// <summary>
	/// eulerAngles wraps into [0, 360), so the right turn from 0 reads 270, not -90.
	/// </summary>
	static float Yaw => Cam.transform.eulerAngles.y;

	/// <summary>Builds Level 1 for any "Level N", with an optional addition, and loads the named level.</summary>
	static void Load(string name = "Level 1", Action extra = null)
	{
		// Any name starting with "Level " builds the same layout, so Level 2 and Level 30 in the
		// time-attack tests are copies of Level 1. extra runs after Build, so it can find Build's
		// objects by name.
		Host.sceneLoader = n => { if (n.StartsWith("Level ")) { Level1.Build(); extra?.Invoke(); } };
		Application.LoadLevel(name);
	}

	/// <summary>StartLevel1 with the circle sped up by a held mouse button.</summary>
	static void QuickStart()
	{
		Input.SetMouseButton(0, true);
		StartLevel1();
		Input.SetMouseButton(0, false);
		Host.Step(Frame);
	}

	/// <summary>Sets an input for one frame, then lets a second pass.</summary>
	static void Tap(Action<bool> set)
	{
		set(true);
		// This single step is the only frame in which the input reads as set.
		Host.Step(Frame);
		set(false);
		Run(1);
	}

	static void Swipe(float toX)
	{
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
		{
			// Each phase takes its own frame: the touch begins at x 600 and moves and ends at toX,
			// so the swipe is 600 - toX pixels long.
			Input.SetTouches(new Touch { phase = phase, position = new Vector2(phase == TouchPhase.Began ? 600 : toX, 0) });
			Host.Step(Frame);
		}
		Input.SetTouches();
		Run(3.5f);
	}

	static void OnGoals()
	{
		// Cube i goes to x 4, z 2i, the tiles GoalsAndLevelEnd reaches by moving. The 3 s cover
		// the level end.
		for (int i = 0; i < 3; i++) P(i).transform.position = new Vector3(4, 2, i * 2);
		Run(3);
	}

	[Fact]
	public void LevelStart()
	{
		// Anything written to standard error during load and start fails the last check. The
		// writer is put back before that check.
		System.IO.TextWriter stderr = Console.Error, errors = new System.IO.StringWriter();
		Console.SetError(errors);
		Load();
		Run(0.5f);
		Assert.Equal(Cam.vortexIntroSFX, Cam.myAudio.clip);
		Assert.Equal(1.7f, Cam.myAudio.pitch);
		Run(2);
		// By 2.5 s the camera orbits with its yaw off 0, and GameMaster stays disabled until the
		// game starts.
		Assert.True(Cam.isOrbiting && Yaw > 0 && !GM.enabled);
		Input.SetMouseButton(0, true);
		Run(3);
		Assert.True(GM.isGameStarted && Gui.enabled && !Cam.isOrbiting);
		Assert.Equal(Cam.levelMusic, Cam.myAudio.clip);
		Assert.Equal(1f, Cam.myAudio.volume);
		Console.SetError(stderr);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void MoveTheSelectedCube()
	{
		QuickStart();
		// From (0, 0), Right moves cube 0 to (2, 0), and a joystick Y of -1 moves it on to (2, 2).
		Press("KeyboardRight");
		Tap(b => Input.SetAxis("JoystickY", b ? -1 : 0));
		Assert.True(At(0, 2, 2));
		// Setting UICamera.lastHit makes the next click hit the DownArrowSprite collider. Clearing
		// it keeps later clicks off that collider.
		UICamera.lastHit = new RaycastHit { collider = Level1.Make("DownArrowSprite", null, false).AddComponent<BoxCollider>() };
		Tap(b => Input.SetMouseButton(0, b));
		UICamera.lastHit = new RaycastHit();
		Press("KeyboardDown");
		// Cube 0 ends at (2, 0) after three counted moves, and cube 1 is still at (0, 2).
		Assert.True(At(0, 2, 0) && At(1, 0, 2));
		Assert.Equal("3", Gui.movesLabel.text);
		Assert.True(GM.runTimer);
		Assert.NotEqual("00:00:00", Gui.timerLabel.text);
	}

	[Fact]
	public void ChooseACube()
	{
		QuickStart();
		Transform c = Cam.transform;
		// A point one unit above cube 2 at (0, 2, 4), in the camera's local frame.
		Vector3 l = Quaternion.Inverse(c.rotation) * (new Vector3(0, 3, 4) - c.position);
		float tan = (float)Math.Tan(Math.PI / 6), w = Screen.width, h = Screen.height;
		// Perspective projection for a 60° vertical field of view (tan 30°). x is also divided by
		// the aspect w/h, and both axes map from [-1, 1] to pixels.
		Input.mousePosition = new Vector3((l.x / l.z / tan * h / w + 1) * w / 2, (l.y / l.z / tan + 1) * h / 2, 0);
		Tap(b => Input.SetMouseButton(0, b));
		Assert.Equal(P(2), GM.selectedPlayerController);
		Assert.Equal(P(2).selected, P(2).renderer.material.GetTexture("_Illum"));
		Assert.Equal(P(0).normal, P(0).renderer.material.GetTexture("_Illum"));
		// Next from cube 2 wraps around to cube 0. The GUI's next button then selects cube 1,
		// which Right moves from (0, 2) to (2, 2).
		Press("KeyboardNextPlayer");
		Assert.Equal(P(0), GM.selectedPlayerController);
		Gui.OnNextPlayerClick();
		Press("KeyboardRight");
		Assert.True(At(0, 0, 0) && At(1, 2, 2) && At(2, 0, 4));
		Assert.Equal(P(1).selected, P(1).renderer.material.GetTexture("_Illum"));
	}

	[Fact]
	public void Camera()
	{
		QuickStart();
		// Once cube 0 is at (2, 0), the camera settles within 0.5 of (2, 7, -10).
		Press("KeyboardRight", 2);
		Assert.True(Vector3.Distance(Cam.transform.position, new Vector3(2, 7, -10)) < 0.5f);
		// A 30-pixel swipe leaves the yaw at 0, while a 300-pixel swipe turns it to 90.
		Swipe(570);
		Assert.Equal(0, Yaw, 0.1f);
		Swipe(300);
		Assert.Equal(90, Yaw, 0.1f);
		// With the yaw at 90, Up moves cube 0 along +x, from (2, 0) to (4, 0).
		Press("KeyboardUp");
		Assert.True(At(0, 4, 0));
	}

	[Fact]
	public void CameraTurnsByKeysAndButtonsUnlessAWallIsBeside()
	{
		QuickStart();
		Run(2);
		// After 2 s of settling, a tile goes 2 units to the camera's left.
		Level1.Tile(Cam.transform.position - Cam.transform.right * 2);
		// The tile blocks the first left turn, so the yaw stays 0. The right turn gives 270, and
		// from there the left turns by key and by joystick both return to 0.
		Press("KeyboardRotateLeft", 3.5f);
		Assert.Equal(0, Yaw, 0.1f);
		Press("KeyboardRotateRight", 3.5f);
		Assert.Equal(270, Yaw, 0.1f);
		Press("JoystickRotateLeft", 3.5f);
		Assert.Equal(0, Yaw, 0.1f);
		Press("JoystickRotateRight", 3.5f);
		Assert.Equal(270, Yaw, 0.1f);
	}

	[Fact]
	public void RestartSkipsTheCircle()
	{
		// With this flag set before loading, the game runs within 2.2 s with no input and the
		// camera at yaw 0, and the flag is cleared.
		GUIMaster.isRestartPressed = true;
		Load();
		Run(2.2f);
		Assert.True(GM.isGameStarted && !GUIMaster.isRestartPressed);
		Assert.Equal(0, Yaw, 0.1f);
	}

	[Fact]
	public void GoalsAndLevelEnd()
	{
		// World does not reset these results, so they are nulled to show that this run writes
		// them.
		ScoreTable.currentMoves = ScoreTable.currentTime = null;
		QuickStart();
		// r is Right and n is next player: each cube moves right twice, from x 0 to x 4, six moves
		// in all.
		foreach (char c in "rrnrrnrr") Press(c == 'r' ? "KeyboardRight" : "KeyboardNextPlayer");
		Run(3);
		Assert.Equal("Score Table", Application.loadedLevelName);
		Assert.Equal("6", ScoreTable.currentMoves);
		Assert.Equal("00:00:07", ScoreTable.currentTime);
		Assert.Equal(100f, ScoreTable.percentage);
		// Results go through EncryptedPlayerPrefs: this level's percentage and a state of 1 for
		// Level 2.
		Assert.Equal(100f, EncryptedPlayerPrefs.GetFloat("Level 1 Percentage"));
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("Level 2 State", 0));
	}

	[Fact]
	public void GoalCountsOnlyItsOwnColour()
	{
		QuickStart();
		// Cube 1 on (4, 0), cube 0's goal, activates nothing. Once cube 1 moves to (2, 0), cube 0
		// on the tile counts one, and cube 0 leaving to (4, -2) drops the count back to 0.
		P(1).transform.position = new Vector3(4, 2, 0);
		Run(0.1f);
		Assert.Equal(0, GM.GoalsActivated);
		P(1).transform.position = new Vector3(2, 2, 0);
		P(0).transform.position = new Vector3(4, 2, 0);
		Run(0.1f);
		Assert.Equal(1, GM.GoalsActivated);
		P(0).transform.position = new Vector3(4, 2, -2);
		Run(0.1f);
		Assert.Equal(0, GM.GoalsActivated);
	}

	static bool Shown(string name) => GameObject.Find(name) != null;

	[Fact]
	public void Pause()
	{
		QuickStart();
		Press("KeyboardRight");
		Gui.OnPauseClick();
		string time = Gui.timerLabel.text;
		// While paused, Right leaves cube 0 at (2, 0) and the timer text stays frozen.
		Press("KeyboardRight");
		Assert.True(At(0, 2, 0) && GM.isGamePaused && Cam.blur.enabled && Gui.pause.activeSelf);
		Assert.Equal(time, Gui.timerLabel.text);
		Assert.All(GM.goalsParticleEmitters, e => Assert.True(e.GetComponent<ParticleSystem>().isPaused));
		Assert.Equal(0.25f, Cam.myAudio.volume);
		Assert.True(Shown("PauseSprite") && !Shown("RestartSprite") && !Shown("Top") && !Shown("TopLeft"));
		Gui.OnPauseClick();
		// Unpaused, Right works again, taking cube 0 to (4, 0), and the timer moves on.
		Press("KeyboardRight");
		Assert.True(At(0, 4, 0) && !GM.isGamePaused && !Cam.blur.enabled && !Gui.pause.activeSelf);
		Assert.NotEqual(time, Gui.timerLabel.text);
		Assert.False(GM.goalsParticleEmitters[0].GetComponent<ParticleSystem>().isPaused);
		Assert.Equal(1f, Cam.myAudio.volume);
		Assert.True(Shown("RestartSprite") && Shown("Top") && !Shown("HelpSprite"));
	}

	[Fact]
	public void Restart()
	{
		QuickStart();
		Press("KeyboardRight");
		Press("KeyboardNextPlayer");
		Press("KeyboardRight");
		// Cube 0 is at (2, 0) and cube 1 at (2, 2). Cube 1 is recoloured white by hand, so the
		// restart has to bring back its green.
		P(1).colorType = PlayerController.ColorType.White;
		P(1).renderer.material.color = Color.white;
		Gui.OnRestartClick();
		// Left comes in the 1.1 s after restart, while control is off, so cube 0 stays at the
		// reset (0, 0).
		Press("KeyboardLeft", 1.1f);
		Assert.True(At(0, 0, 0) && At(1, 0, 2) && Cam.vortex.enabled && !P(0).canControl);
		Assert.Equal(PlayerController.ColorType.Green, P(1).colorType);
		Assert.True(Color.green == P(1).renderer.material.color);
		Assert.Equal(P(0), GM.selectedPlayerController);
		Assert.Equal("0", Gui.movesLabel.text);
		Assert.Equal("00:00:00", Gui.timerLabel.text);
		Assert.False(Shown("Top"));
		// Two more seconds end the vortex: control returns, the HUD shows, the flag clears, and
		// the move count starts again at 1.
		Run(2);
		Assert.True(P(0).canControl && !Cam.vortex.enabled && !GUIMaster.isRestartPressed && Shown("Top"));
		Press("KeyboardRight");
		Assert.True(At(0, 2, 0));
		Assert.Equal("1", Gui.movesLabel.text);
	}

	[Fact]
	public void QuitALevel()
	{
		QuickStart();
		Gui.OnHomeClick();
		// OnPauseClick with the quit dialog open keeps the game paused and the pause panel hidden.
		Gui.OnPauseClick();
		Assert.True(GM.isGamePaused && Gui.quitConfirmation.activeSelf && !Gui.pause.activeSelf && !Shown("Top") && !Shown("NormalMode"));
		Gui.OnNoClick();
		Assert.True(!GM.isGamePaused && !Gui.quitConfirmation.activeSelf && Shown("Top") && Shown("NormalMode"));
		Tap(b => Input.SetKey(KeyCode.Escape, b));
		Assert.True(GM.isGamePaused && Gui.quitConfirmation.activeSelf);
		Gui.OnYesClick();
		// One frame after Yes, the loading panel shows while Level 1 is still loaded, and the main
		// menu follows within 0.2 s.
		Host.Step(Frame);
		Assert.True(Gui.loading.activeSelf && Application.loadedLevelName == "Level 1");
		Run(0.2f);
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	static TutorialHandler Tutorial(Transform parent)
	{
		GameObject t = Level1.Make("Tutorial", parent, false);
		TutorialHandler h = t.AddComponent<TutorialHandler>();
		h.tutorialPage = Level1.Make("Page", t.transform).AddComponent<UISprite>();
		h.tutorialBackgroundSprite = Level1.Make("Background", t.transform).AddComponent<UISprite>();
		h.tutorialSprite = Level1.Make("Sprite", t.transform).AddComponent<UISprite>();
		h.nextButton = Level1.Make("Next", t.transform);
		h.previousButton = Level1.Make("Previous", t.transform);
		h.pageLabel = Level1.Label("PageLabel", t.transform);
		// Three pages, so the page label reads "n/3".
		h.pages = new[] { "Move", "Turn", "Goal" };
		return h;
	}

	[Fact]
	public void TutorialLevel()
	{
		TutorialHandler h = null;
		Load("Level 1", () =>
		{
			// Runs inside the scene load after Build, so GUIMaster and Main Camera exist, and
			// LevelStart gets the handler before the level starts.
			h = Tutorial(GameObject.Find("GUIMaster").transform);
			GameObject.Find("Main Camera").GetComponent<CameraController>().levelStart.GetComponent<LevelStart>().tutorial = h.gameObject;
		});
		Input.SetMouseButton(0, true);
		Run(5);
		Input.SetMouseButton(0, false);
		Assert.True(h.gameObject.activeSelf && !GM.enabled && !h.previousButton.activeSelf && h.nextButton.activeSelf);
		Assert.Equal("1/3", h.pageLabel.text);
		Assert.Equal(0.25f, Cam.myAudio.volume);
		// Two Next clicks reach the last page, "Goal", where Next hides. Previous returns to page
		// 2 with both buttons shown.
		h.OnNextClick();
		h.OnNextClick();
		Assert.True(!h.nextButton.activeSelf && h.previousButton.activeSelf);
		Assert.Equal("Goal", h.tutorialPage.spriteName);
		h.OnPreviousClick();
		Assert.Equal("2/3", h.pageLabel.text);
		Assert.True(h.nextButton.activeSelf && h.previousButton.activeSelf);
		LevelStart start = Cam.levelStart.GetComponent<LevelStart>();
		// InitializeGame closes the tutorial and starts play. ShowTutorial during play reopens it
		// and pauses, so the next Right moves nothing.
		start.InitializeGame();
		Press("KeyboardRight");
		Assert.True(At(0, 2, 0) && !h.gameObject.activeSelf && Shown("Top"));
		Assert.Equal(1f, Cam.myAudio.volume);
		start.ShowTutorial();
		Press("KeyboardRight");
		Assert.True(At(0, 2, 0) && h.gameObject.activeSelf && GM.isGamePaused && !Shown("Top"));
		Assert.Equal(0.25f, Cam.myAudio.volume);
		start.InitializeGame();
		// While paused through the GUI, ShowTutorial leaves the tutorial closed. After unpausing,
		// Right takes cube 0 to (4, 0).
		Gui.OnPauseClick();
		start.ShowTutorial();
		Assert.False(h.gameObject.activeSelf);
		Gui.OnPauseClick();
		Press("KeyboardRight");
		Assert.True(At(0, 4, 0) && Shown("HelpSprite"));
	}

	[Fact]
	public void TimeAttack()
	{
		TimeAttackMode.isTimeAttackMode = true;
		ScoreTable.currentMoves = ScoreTable.currentTime = null;
		Load();
		Run(2.5f);
		Assert.True(GM.isGameStarted);
		Assert.Equal("01:00:00", Gui.timerLabel.text);
		Press("KeyboardRight");
		OnGoals();
		// Finishing Level 1 loads Level 2, where the move label starts over and shows 1 after one
		// move.
		Assert.Equal("Level 2", Application.loadedLevelName);
		Run(2.5f);
		Assert.Equal("1", Gui.movesLabel.text);
		Press("KeyboardRight");
		// Level 30 ends the run at the TimeAttack Table. The total of 2 is one move in Level 1
		// plus one in Level 2, since OnGoals places cubes without counting moves.
		Application.LoadLevel("Level 30");
		Run(2.5f);
		OnGoals();
		Assert.Equal("TimeAttack Table", Application.loadedLevelName);
		Assert.Equal("2", ScoreTable.currentMoves);
		Assert.Equal("00:00:04", ScoreTable.currentTime);
		Assert.InRange(ScoreTable.percentage, 0.01f, 100);
	}

	[Fact]
	public void TimeAttackTimeOut()
	{
		TimeAttackMode.isTimeAttackMode = true;
		Load();
		Run(2.5f);
		Press("KeyboardRight");
		// TimeSpan(0, 30, 2) is 30 minutes 2 seconds left: Escape opens the quit dialog but does
		// not pause.
		TimeAttackMode.timeAttackSpan = new TimeSpan(0, 30, 2);
		Tap(b => Input.SetKey(KeyCode.Escape, b));
		Assert.True(Gui.quitConfirmation.activeSelf && !GM.isGamePaused);
		Gui.OnNoClick();
		// With 4.5 s left, Escape opens nothing. With 0.5 s left, one second runs the time out,
		// which pauses the game and hides the HUD.
		TimeAttackMode.timeAttackSpan = TimeSpan.FromSeconds(4.5);
		Tap(b => Input.SetKey(KeyCode.Escape, b));
		Assert.False(Gui.quitConfirmation.activeSelf);
		TimeAttackMode.timeAttackSpan = TimeSpan.FromSeconds(0.5);
		Run(1);
		Assert.True(Gui.timeOut.activeSelf && GM.isGamePaused && !Shown("Top") && !Shown("TimeAttackRestartSprite"));
		// The TimeOutHandler callback shows the time-attack dialogue. Yes reloads Level 1 with the
		// move total at 0 and the timer at 01:00:00, and No goes to the main menu.
		Gui.timeOut.GetComponent<TimeOutHandler>().OnTimeOut();
		Assert.True(Gui.timeAttackDialogue.activeSelf);
		Gui.OnTimeAttackYesClick();
		Run(2.7f);
		Assert.True(Application.loadedLevelName == "Level 1" && GM.isGameStarted);
		Assert.Equal(0, TimeAttackMode.TotalMoves);
		Assert.Equal("01:00:00", Gui.timerLabel.text);
		Gui.OnTimeAttackNoClick();
		Run(0.2f);
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	static UILabel FitLabel()
	{
		Level1.Make("UI Camera").AddComponent<UICamera>();
		UILabel label = Level1.Label("Label", null);
		label.gameObject.AddComponent<LabelAdjuster>();
		return label;
	}

	[Fact]
	public void ScreenFit()
	{
		UILabel label = FitLabel();
		UISprite arrow = Level1.Make("RightArrowSprite").AddComponent<UISprite>();
		arrow.gameObject.AddComponent<SpriteAdjuster>();
		UIRoot root = Level1.Make("UI Root").AddComponent<UIRoot>();
		root.gameObject.AddComponent<RootScale>();
		TutorialHandler h = Tutorial(null);
		h.gameObject.SetActive(true);
		Host.Step(Frame);
		Assert.Equal(26, label.fontSize);
		Assert.True(arrow.width == 64 && arrow.transform.localPosition == new Vector3(169.6f, 41.6f, 0));
		Assert.Equal(1024, root.maximumHeight);
		Assert.Equal(0.15f, h.tutorialPage.leftAnchor.relative);
		// At 640 by 480 the arrow's width and position scale by 0.75 (64 to 48, 169.6 to 127.2,
		// 41.6 to 31.2). The font goes from 26 to 20, and maximumHeight follows the new width,
		// 640.
		Screen.width = 640;
		Screen.height = 480;
		Host.Step(Frame);
		Assert.Equal(20, label.fontSize);
		Assert.True(arrow.width == 48 && arrow.transform.localPosition == new Vector3(127.2f, 31.2f, 0));
		Assert.Equal(640, root.maximumHeight);
		Assert.Equal(0.97f, h.tutorialSprite.rightAnchor.relative);

		ScoreTable table = null;
		// The loader builds the score scene's own label, so from here on label refers to the new
		// scene's label.
		Host.sceneLoader = n =>
		{
			label = FitLabel();
			table = Level1.Make("ScoreTable").AddComponent<ScoreTable>();
			table.gameObject.AddComponent<AudioSource>();
			// All three row fields point at the Rows object holding a Row label, and both table
			// fields point at one sprite.
			table.timeSprite = table.movesSprite = table.percentageSprite = Level1.Label("Row", Level1.Make("Rows").transform).transform.parent.gameObject;
			table.tableBackground = table.tableForground = Level1.Make("Table").AddComponent<UISprite>();
		};
		Application.LoadLevel("Score Table");
		Host.Step(Frame);
		Assert.Equal(0.03f, table.tableBackground.leftAnchor.relative);
		// Back at 1024 by 768, the new label takes the size 26 from the first check.
		Screen.width = 1024;
		Screen.height = 768;
		Host.Step(Frame);
		Assert.Equal(26, label.fontSize);
	}
}
