/*
 * Exercises the main menu, its splash sequence and the level-selection grid by building each
 * scene's objects by hand and advancing simulated time. The constructor routes scene loads so that
 * loading "Main Menu" rebuilds the menu objects through Menu and loading "Level Selection"
 * rebuilds the grid into master, which reassigns the fields on every such load. Most tests clear
 * StartScreen.hasJustStarted and then call Load; SplashLogos and Hover call Menu directly and so
 * run with the splash. Output captures console text so that link clicks and handlers that must
 * stay silent can be checked.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Level1;

public class MenuTests : World
{
	/// <summary>
	/// These fields are overwritten by the scene loader, so after each Load they refer to the newly
	/// built scene's objects and not to those of an earlier load.
	/// </summary>
	MainMenuHandler menu;
	AudioSource music, sfx;
	StartScreen splash;
	UISprite levels;
	LevelMaster master;

	public MenuTests()
	{
		// The loader is set per test instance, so scene loads call back into this instance; other
		// scene names build nothing here.
		Host.sceneLoader = n => { if (n == "Main Menu") Menu(); else if (n == "Level Selection") master = Grid(); };
	}

	/// <summary>The "Main Menu" scene: music, AudioMaster, the disabled handler with its buttons, the splash.</summary>
	void Menu()
	{
		music = Make("Music").AddComponent<AudioSource>();
		music.clip = Clip("Theme");
		music.loop = true;
		AudioMaster audioMaster = Make("AudioMaster").AddComponent<AudioMaster>();
		GameObject go = Make("MainMenuHandler");
		menu = go.AddComponent<MainMenuHandler>();
		// Starts disabled; SplashLogos expects it to be enabled only once the logos have finished.
		menu.enabled = false;
		menu.hoverButtonSFX = Clip("Hover");
		menu.clickButtonSFX = Clip("Click");
		menu.soundSprite = Make("Sound", go.transform).AddComponent<UISprite>();
		menu.soundSprite.spriteName = "SoundOn";
		menu.timeAttackLabel = Make("TimeAttack", go.transform).AddComponent<UISprite>();
		// A grey label and a disabled collider form the locked time attack state; TimeAttackEntry
		// expects white and enabled once "Game Completed" is 1.
		menu.timeAttackLabel.color = Color.grey;
		menu.timeAttackSpriteCollider = menu.timeAttackLabel.gameObject.AddComponent<BoxCollider>();
		menu.timeAttackSpriteCollider.enabled = false;
		// Created inactive; the tests expect the cup to be shown only when the game is completed
		// and a player name is saved.
		menu.leaderboard = Make("Cup", go.transform, false);
		menu.leaderboard.AddComponent<UISprite>();
		menu.loadingLabel = Label("Loading", null);
		// Hidden here; every menu button that changes scene is expected to show it.
		menu.loadingLabel.enabled = false;
		levels = Make("Levels", go.transform).AddComponent<UISprite>();
		levels.gameObject.AddComponent<BoxCollider>();
		// The hover component sends OnButtonHover to the handler object, and because useScale is
		// set the Hover test expects a 1.25 scale as well as the green colour.
		UIHover hover = levels.gameObject.AddComponent<UIHover>();
		hover.useScale = true;
		hover.targetMessage = go;
		hover.methodName = "OnButtonHover";
		sfx = Make("Sfx").AddComponent<AudioSource>();
		// The handler's own source (read back as menu.audio) plays the button sounds; registering
		// it together with sfx lets OnSoundClick mute them along with the music.
		audioMaster.soundSources = new[] { go.AddComponent<AudioSource>(), sfx };
		// The logo sits under a "Splash" parent, and SplashLogos expects that parent to be
		// destroyed once the splash ends.
		GameObject logo = Make("Logo", Make("Splash").transform);
		logo.AddComponent<UISprite>();
		splash = logo.AddComponent<StartScreen>();
		splash.mainMenuCamera = Make("Camera").AddComponent<Camera>();
		splash.mainMenuCamera.enabled = false;
		splash.mainMenuHandler = menu;
		splash.music = music;
		splash.logoNames = new[] { "StudioLogo", "EngineLogo" };
	}

	/// <summary>
	/// One frame is stepped after the load so that the objects rebuilt by the loader can initialise
	/// before the caller inspects them.
	/// </summary>
	static void Load(string scene = "Main Menu")
	{
		Application.LoadLevel(scene);
		Host.Step(Frame);
	}

	/// <summary>
	/// Console.Out is restored in finally, so a throwing action still leaves the console as it was;
	/// the result holds everything written in between.
	/// </summary>
	static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	[Fact]
	public void SplashLogos()
	{
		Menu();
		UISprite logo = splash.GetComponent<UISprite>();
		Run(2.2f);
		Assert.Equal("StudioLogo", logo.spriteName);
		Assert.Equal(1f, logo.alpha);
		Run(2.5f);
		Assert.Equal("EngineLogo", logo.spriteName);
		Assert.True(logo.alpha < 0.2f);
		// Midway through the second logo the splash still holds back the handler, the menu camera
		// and the music.
		Assert.False(menu.enabled || splash.mainMenuCamera.enabled || music.isPlaying);
		Run(4.8f);
		Assert.True(menu.enabled && splash.mainMenuCamera.enabled && music.isPlaying);
		Assert.Null(GameObject.Find("Splash"));
		// Reloading the menu after the splash has finished skips it: everything comes up at once
		// and no Splash parent is rebuilt.
		Load();
		Assert.True(menu.enabled && splash.mainMenuCamera.enabled && music.isPlaying);
		Assert.Null(GameObject.Find("Splash"));
	}

	[Fact]
	public void MenuButtons()
	{
		StartScreen.hasJustStarted = false;
		foreach (string scene in new[] { "Credits", "Leaderboard", "Level Selection" })
		{
			Load();
			// Set before every click; the final assertion expects these buttons to clear it.
			TimeAttackMode.isTimeAttackMode = true;
			menu.OnButtonHover();
			if (scene == "Credits") menu.OnCreditsClick();
			else if (scene == "Leaderboard") menu.OnLeaderboardClick();
			else menu.OnLevelsClick();
			Assert.False(menu.audio.isPlaying);
			Assert.True(menu.loadingLabel.enabled);
			Assert.False(menu.soundSprite.gameObject.activeSelf || levels.gameObject.activeSelf);
			// The music keeps playing for Leaderboard and Level Selection and stops only for
			// Credits.
			Assert.Equal(scene != "Credits", music.isPlaying);
			// The scene change is deferred: one frame later the menu is still the loaded scene,
			// and it has switched within a further 0.1 s.
			Host.Step(Frame);
			Assert.Equal("Main Menu", Application.loadedLevelName);
			Run(0.1f);
			Assert.Equal(scene, Application.loadedLevelName);
		}
		Assert.False(TimeAttackMode.isTimeAttackMode);
		Load();
		menu.OnExitClick();
		Assert.True(Host.quit);
	}

	[Fact]
	public void HandlersDoNothingDuringTheSplash()
	{
		Menu();
		// Only one frame has passed, so the splash is still running and every handler below, the
		// link handlers included, is expected to have no effect.
		Host.Step(Frame);
		string output = Output(() =>
		{
			foreach (Action click in new Action[] { menu.OnLevelsClick, menu.OnTimeAttackClick, menu.OnCreditsClick,
				menu.OnLeaderboardClick, menu.OnExitClick, menu.OnSoundClick, menu.OnButtonHover, menu.OnLeaderboardHover,
				menu.OnLeaderboardUnhover, menu.OnFacebookLogoClick, menu.OnTwitterLogoClick, menu.OnGooglePlusLogoClick, menu.OnGameSiteClick })
				click();
			Run(0.5f);
		});
		Assert.Equal("", output);
		Assert.False(menu.loadingLabel.enabled || Host.quit || AudioMaster.isMusicMute || TimeAttackMode.isTimeAttackMode);
		Assert.Equal("", Application.loadedLevelName);
		Assert.Equal("SoundOn", menu.soundSprite.spriteName);
		Assert.True(music != null && !menu.audio.isPlaying);
	}

	[Fact]
	public void TimeAttackEntry()
	{
		// These counters are read first and written back at the end because the time attack click
		// resets them.
		int hours = TimeAttackMode.Hours, minutes = TimeAttackMode.Minutes, seconds = TimeAttackMode.Seconds, moves = TimeAttackMode.TotalMoves;
		StartScreen.hasJustStarted = false;
		// Completion together with a saved name unlocks both the time attack button and the
		// leaderboard cup.
		EncryptedPlayerPrefs.SetInt("Game Completed", 1);
		EncryptedPlayerPrefs.SetString("PlayerName", "Ana");
		Load();
		Assert.True(menu.timeAttackLabel.color == Color.white);
		Assert.True(menu.timeAttackSpriteCollider.enabled && menu.leaderboard.activeSelf);
		UISprite cup = menu.leaderboard.GetComponent<UISprite>();
		menu.OnLeaderboardHover();
		Assert.Equal("CupHover", cup.spriteName);
		menu.OnLeaderboardUnhover();
		Assert.Equal("CupNormal", cup.spriteName);
		// Non-default values show the reset made by the click: the span becomes 1:00:01 and the
		// moves 0.
		TimeAttackMode.timeAttackSpan = TimeSpan.FromMinutes(7);
		TimeAttackMode.TotalMoves = 12;
		menu.OnTimeAttackClick();
		Host.Step(Frame);
		// The menu music object is already gone one frame after the click, before the level itself
		// loads.
		Assert.Null(GameObject.Find("Music"));
		Assert.True(TimeAttackMode.isTimeAttackMode);
		Assert.Equal(new TimeSpan(1, 0, 1), TimeAttackMode.timeAttackSpan);
		Assert.Equal(0, TimeAttackMode.TotalMoves);
		Run(0.1f);
		Assert.Equal("Level 1", Application.loadedLevelName);
		TimeAttackMode.Hours = hours; TimeAttackMode.Minutes = minutes; TimeAttackMode.Seconds = seconds; TimeAttackMode.TotalMoves = moves;
	}

	[Fact]
	public void TimeAttackStaysLockedUntilTheGameIsCompleted()
	{
		StartScreen.hasJustStarted = false;
		EncryptedPlayerPrefs.SetString("PlayerName", "Ana");
		Load();
		// With a name but without completion, both the button and the cup stay locked.
		Assert.False(menu.timeAttackSpriteCollider.enabled || menu.leaderboard.activeSelf);
		EncryptedPlayerPrefs.SetInt("Game Completed", 0);
		Load();
		Assert.False(menu.timeAttackSpriteCollider.enabled || menu.leaderboard.activeSelf);
		Assert.True(menu.timeAttackLabel.color == Color.grey);
		// DeleteAll removes the name as well, so completion alone enables the button but keeps the
		// cup hidden.
		PlayerPrefs.DeleteAll();
		EncryptedPlayerPrefs.SetInt("Game Completed", 1);
		Load();
		Assert.True(menu.timeAttackSpriteCollider.enabled);
		Assert.False(menu.leaderboard.activeSelf);
	}

	[Fact]
	public void SoundToggle()
	{
		StartScreen.hasJustStarted = false;
		Load();
		menu.OnSoundClick();
		Assert.Equal("SoundOff", menu.soundSprite.spriteName);
		Assert.True(music.mute && sfx.mute && menu.audio.mute);
		// The reload rebuilds music, sfx and the handler, yet they come up muted with SoundOff
		// showing, so the mute setting outlives the scene.
		Load();
		Assert.Equal("SoundOff", menu.soundSprite.spriteName);
		Assert.True(music.mute && sfx.mute && menu.audio.mute);
		menu.OnSoundClick();
		Assert.Equal("SoundOn", menu.soundSprite.spriteName);
		Assert.False(music.mute || sfx.mute || menu.audio.mute);
	}

	[Fact]
	public void WebLinks()
	{
		StartScreen.hasJustStarted = false;
		Load();
		string output = Output(() =>
		{
			menu.OnFacebookLogoClick();
			menu.OnTwitterLogoClick();
			menu.OnGooglePlusLogoClick();
			menu.OnGameSiteClick();
		});
		// Each link writes one line, so splitting on newlines leaves one empty entry after the
		// fourth.
		Assert.Equal(new[] { "OpenURL www.facebook.com/pages/Studio-Page/000000000000000?ref=hl", "OpenURL www.twitter.com/StudioAccount",
			"OpenURL www.plus.google.com/u/0/000000000000000000000/", "OpenURL www.game-site.example", "" }, output.Split(Environment.NewLine));
	}

	[Fact]
	public void MenuMusicAcrossScenes()
	{
		StartScreen.hasJustStarted = false;
		// The grid is loaded directly, without passing through the menu, and is still expected to
		// provide a looping "Music" source that plays master.mainMenuMusic.
		Load("Level Selection");
		AudioSource kept = GameObject.Find("Music").audio;
		Assert.True(kept.isPlaying && kept.loop);
		Assert.Same(master.mainMenuMusic, kept.clip);
		master.OnArrowBackClick();
		// Going back renames the source at once, before the scene changes.
		Assert.Equal("MusicLevelSelection", kept.name);
		Run(0.2f);
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.Same(kept, GameObject.Find("Music").audio);
		// The rebuilt menu's own music object no longer exists (music reads as null), while the
		// kept source goes on playing.
		Assert.True(kept.isPlaying && music == null);
		menu.OnSoundClick();
		Assert.True(kept.mute);
		menu.OnLevelsClick();
		Run(0.2f);
		Assert.Equal("Level Selection", Application.loadedLevelName);
		// After returning to the grid exactly one source is named Music, and it is still the one
		// that was kept.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.name == "Music");
		Assert.Same(kept, GameObject.Find("Music").audio);
	}

	[Fact]
	public void Hover()
	{
		Menu();
		// Pointing the last UI ray hit at the Levels collider has the same effect as the pointer
		// resting on it.
		UICamera.lastHit = new RaycastHit { collider = levels.GetComponent<BoxCollider>() };
		// At 4.5 s the splash is still running, so no colour, scale or hover sound has been
		// applied.
		Run(4.5f);
		Assert.True(levels.color == Color.white && levels.transform.localScale == Vector3.one);
		Assert.Null(menu.audio.clip);
		Run(5.5f);
		Assert.True(levels.color == Color.green && levels.transform.localScale == new Vector3(1.25f, 1.25f, 1.25f));
		Assert.Same(menu.hoverButtonSFX, menu.audio.clip);
		// An empty hit ends the hover, and within 3 s the colour and scale are back to normal.
		UICamera.lastHit = new RaycastHit();
		Run(3);
		Assert.True(levels.color == Color.white && levels.transform.localScale == Vector3.one);
	}

	[Fact]
	public void HoverHighlightsTheLevelInTheGrid()
	{
		StartScreen.hasJustStarted = false;
		// Unlocking level 2 makes both cells on the first page hoverable; the order 0, 1, 0 checks
		// that moving to the other cell restores the one before it.
		EncryptedPlayerPrefs.SetInt("Level 2 State", 1);
		master = Grid();
		Transform page = master.rows.GetChild(0);
		foreach (int i in new[] { 0, 1, 0 })
		{
			Transform cell = page.GetChild(i), other = page.GetChild(1 - i);
			UICamera.lastHit = new RaycastHit { collider = cell.FindChild("Background").GetComponent<BoxCollider>() };
			Run(3);
			Assert.Same(cell, LevelMaster.lastSelectedLevel);
			Assert.True(cell.FindChild("Background").GetComponent<UISprite>().color == Color.green);
			Assert.True(cell.FindChild("Label").localScale == new Vector3(1.1f, 1.1f, 1.1f));
			Assert.True(other.FindChild("Background").GetComponent<UISprite>().color == Color.white);
			Assert.True(other.FindChild("Background").localScale == Vector3.one && other.FindChild("Label").localScale == Vector3.one);
		}
		Assert.Equal("LevelHover", master.audio.clip.name);
	}
}
