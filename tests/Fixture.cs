using System;
using UnityEngine;
using Xunit;
using static Level1;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one helper: every test starts from an empty world and fresh static game state, builds the
/// pieces of its scene and steps frames.
/// </summary>
public abstract class World : IDisposable
{
	public const float Frame = 1f / 60f;

	protected World()
	{
		Host.Clear();
		Host.sceneLoader = null;
		PlayerPrefs.DeleteAll();
		TimeAttackMode.isTimeAttackMode = false;
		TimeAttackMode.timeAttackSpan = TimeSpan.Zero;
		GUIMaster.isRestartPressed = false;
		StartScreen.hasJustStarted = true;
		AudioMaster.isMusicMute = AudioMaster.isSoundMute = false;
		LevelStart.isTutorial = false;
		LevelMaster.lastSelectedLevel = null;
		UICamera.lastHit = new RaycastHit();
	}

	public void Dispose() { Host.Clear(); }

	protected static GameMaster GM => GameMaster.instance;
	protected static PlayerController P(int i) => GM.playerControllers[i];

	protected static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += Frame) Host.Step(Frame);
	}

	/// <summary>Holds a button for one frame, then lets the given seconds pass.</summary>
	protected static void Press(string button, float seconds = 1f)
	{
		Input.SetButton(button, true);
		Host.Step(Frame);
		Input.SetButton(button, false);
		Run(seconds);
	}

	/// <summary>Loads the example's Level 1 under the given scene name and runs frames until its game has started.</summary>
	protected static void StartLevel1(string level = "Level 1")
	{
		Host.sceneLoader = name => { if (name == level) Level1.Build(); };
		Application.LoadLevel(level);
		for (int i = 0; i < 60 * 30 && !GameMaster.instance.isGameStarted; i++) Host.Step(Frame);
		Host.Step(Frame);
	}

	/// <summary>The "Level Selection" scene: five pages of three cells, "Level 1" to "Level 15".</summary>
	protected static LevelMaster Grid()
	{
		GameObject go = Make("LevelMaster");
		AudioSource audio = go.AddComponent<AudioSource>();
		LevelMaster m = go.AddComponent<LevelMaster>();
		m.rows = Make("Rows", m.transform).transform;
		for (int i = 0; i < 15; i++)
		{
			if (i % 3 == 0) Make("Page", m.rows);
			Transform c = Make("Level " + (i + 1), m.rows.GetChild(i / 3)).transform, f = Make("Forground", c).transform;
			GameObject bg = Make("Background", c);
			bg.AddComponent<UISprite>(); bg.AddComponent<BoxCollider>();
			UIHover hover = bg.AddComponent<UIHover>();
			hover.rows = m.rows; hover.audioTarget = audio; hover.hoverSFX = Clip("LevelHover");
			Make("ProgressBarBG", f).AddComponent<UISprite>(); Make("ProgressBarFG", f).AddComponent<UISprite>();
			Label("ProgressBarPercentage", f); Make("Lock", c).AddComponent<UISprite>(); Label("Label", c);
		}
		m.nextArrow = Make("Next"); m.previousArrow = Make("Previous");
		m.loadingLabel = Label("Loading", null);
		m.mainMenuMusic = Clip("MenuTheme");
		m.clickButtonSFX = Clip("Click");
		return m;
	}
}
