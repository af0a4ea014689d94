/*
 * Tests the level selection grid, score table, leaderboard and credits screens by building each
 * screen's objects with helpers and stepping frames. The constructor records every requested scene
 * in loads and also passes it to scene, which a test sets when the next screen has to be rebuilt,
 * so the tests can check which scenes were asked for and in what order. Dispose puts back the
 * statics these tests change before running Dispose(). Leaderboard scores outlive single tests, so
 * tests that submit use matching names and values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Level1;

/// <summary>
/// Level selection, results, leaderboard and credits screens. The App42 stand-in keeps its scores for
/// the whole run, so every test that saves stores the same two users with the same values.
/// </summary>
public class ScreenTests : World, IDisposable
{
	/// <summary>
	/// Scene names in the order they were requested; Assert.Empty on it shows that a load is still
	/// pending.
	/// </summary>
	List<string> loads = new List<string>();
	Action<string> scene;

	public ScreenTests() { Host.sceneLoader = n => { loads.Add(n); scene?.Invoke(n); }; }

	/// <summary>
	/// Resets the leaderboard key, the saved row and the ScoreTable statics that these tests
	/// change, then calls Dispose(), so none of these values carry over into the next test.
	/// </summary>
	void IDisposable.Dispose()
	{
		Leaderboard.apiKey = "YOUR_APP42_API_KEY";
		LevelMaster.currentRow = 1;
		ScoreTable.currentDoubleTime = 45.65; ScoreTable.currentTime = "00:05:30"; ScoreTable.currentMoves = "300";
		ScoreTable.percentage = 0; ScoreTable.currentLevelName = ScoreTable.nextLevelName = null;
		Dispose();
	}

	/// <summary>
	/// t is an absolute time; the 1e-4 slack keeps float error from adding an extra frame.
	/// </summary>
	static void To(float t) { while (Time.time < t - 1e-4f) Host.Step(Frame); }

	static GameObject Sfx(string name) { GameObject go = Make(name); go.AddComponent<AudioSource>(); return go; }

	/// <summary>
	/// Looks up the grid object named "Level n", then the part and the optional sub child; a name
	/// that is missing makes it throw.
	/// </summary>
	static T Cell<T>(int level, string part, string sub = null) where T : Component
	{
		Transform t = GameObject.Find("Level " + level).transform.FindChild(part);
		return (sub == null ? t : t.FindChild(sub)).GetComponent<T>();
	}

	/// <summary>
	/// Each result row is built inactive with a "Text" label child that Text reads; the background
	/// and foreground of the table share one sprite, and all three sounds share one clip.
	/// </summary>
	static ScoreTable Table()
	{
		ScoreTable s = Sfx("ScoreTable").AddComponent<ScoreTable>();
		Transform t = s.transform;
		Func<string, GameObject> row = n => { GameObject r = Make(n, t, false); Label("Text", r.transform); return r; };
		s.timeSprite = row("Time"); s.movesSprite = row("Moves"); s.percentageSprite = row("Percentage");
		s.levelSelectionButton = Make("Levels", t, false); s.restartLevelButton = Make("Restart", t, false);
		s.nextLevelButton = Make("Next", t, false); s.homeButton = Make("Home", t, false);
		s.loading = Make("Loading", null, false);
		s.background = Make("Background").AddComponent<UISprite>();
		s.tableBackground = s.tableForground = Make("Table").AddComponent<UISprite>();
		s.inputField = Make("Input", t).AddComponent<UIInput>();
		GameObject submit = Make("Submit", t);
		s.submitCollider = submit.AddComponent<BoxCollider>(); s.submitLabel = submit.AddComponent<UILabel>();
		s.clickButtonSFX = s.tabAppearSFX = s.percentageCounterSFX = Clip("Click");
		return s;
	}

	static string Text(GameObject row) { return row.transform.GetChild(0).GetComponent<UILabel>().text; }

	static Leaderboard Board()
	{
		Leaderboard b = Sfx("Leaderboard").AddComponent<Leaderboard>();
		b.loading = Make("Loading", null, false); b.background = Make("Background");
		b.clickButtonSFX = Clip("Click");
		b.playerRankLabel = Label("Rank", b.transform); b.titleLabel = Label("Title", b.transform);
		// Five rank rows, each with a sprite, a name label and a score label, which Row and Red
		// read back.
		for (int i = 0; i < 5; i++)
		{
			Transform r = b.ranks[i] = Make("Rank" + i, b.transform).transform;
			Make("RankSprite", r).AddComponent<UISprite>(); Label("RankNameLabel", r); Label("RankScoreLabel", r);
		}
		return b;
	}

	static string Row(Leaderboard b, int i, string label = "RankNameLabel") { return b.ranks[i].FindChild(label).GetComponent<UILabel>().text; }

	static bool Red(Leaderboard b, int i) { return b.ranks[i].FindChild("RankSprite").GetComponent<UISprite>().color == Color.red; }

	/// <summary>
	/// The key is released after 0.2 s so that later frames no longer see it held.
	/// </summary>
	static void Escape() { Input.SetKey(KeyCode.Escape, true); Run(0.2f); Input.SetKey(KeyCode.Escape, false); }

	[Fact]
	public void LevelGrid()
	{
		EncryptedPlayerPrefs.SetInt("Level 2 State", 1); EncryptedPlayerPrefs.SetFloat("Level 2 Percentage", 25);
		EncryptedPlayerPrefs.SetInt("Level 3 State", 2);
		EncryptedPlayerPrefs.SetInt("Level 4 State", 1); EncryptedPlayerPrefs.SetFloat("Level 4 Percentage", 50);
		EncryptedPlayerPrefs.SetInt("Level 5 State", 1); EncryptedPlayerPrefs.SetFloat("Level 5 Percentage", 24.5f);
		Grid();
		Host.Step(Frame);
		// Level 1 is unlocked by the grid itself, since its state reads 1 after the first frame.
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("Level 1 State", 0));
		int[] levels = { 1, 2, 4, 5 };
		string[] texts = { "0 %", "25 %", "50 %", "24.5 %" };
		// 24.5 percent is still red while 25 is blue, and 50 is green.
		Color[] bars = { Color.red, Color.blue, Color.green, Color.red };
		for (int i = 0; i < 4; i++)
		{
			Assert.True(Cell<UISprite>(levels[i], "Background").color == Color.white);
			Assert.Equal(texts[i], Cell<UILabel>(levels[i], "Forground", "ProgressBarPercentage").text);
			Assert.True(Cell<UISprite>(levels[i], "Forground", "ProgressBarFG").color == bars[i]);
			Assert.False(Cell<UISprite>(levels[i], "Lock").gameObject.activeSelf);
		}
		// The fill amount is the percentage divided by 100: 25 gives 0.25.
		Assert.Equal(0.25f, Cell<UISprite>(2, "Forground", "ProgressBarFG").fillAmount, 4);
		Assert.True(Cell<BoxCollider>(2, "Background").enabled);
		// Level 3, with state 2, and level 6, with no state, are both shown as locked.
		foreach (int locked in new[] { 3, 6 })
		{
			Assert.True(Cell<UISprite>(locked, "Background").color == Color.black);
			Assert.False(Cell<BoxCollider>(locked, "Background").enabled);
			Assert.True(Cell<UISprite>(locked, "Lock").gameObject.activeSelf);
			Assert.False(Cell<Transform>(locked, "Forground").gameObject.activeSelf);
		}
	}

	[Fact]
	public void Pages()
	{
		EncryptedPlayerPrefs.SetInt("Level 4 State", 1);
		LevelMaster m = Grid();
		Host.Step(Frame);
		Assert.True(m.nextArrow.activeSelf); Assert.False(m.previousArrow.activeSelf);
		// Level 4 is not on the first page; after one Next it is shown and can be clicked.
		Assert.False(Cell<UISprite>(4, "Background").enabled);
		m.OnNextButtonClick();
		Assert.Equal(2, EncryptedPlayerPrefs.GetInt("CurrentRow", 0));
		Assert.True(Cell<UISprite>(4, "Background").enabled && Cell<BoxCollider>(4, "Background").enabled);
		// Level 5 is shown on that page, but its collider stays off because it is locked.
		Assert.True(Cell<UISprite>(5, "Background").enabled && !Cell<BoxCollider>(5, "Background").enabled);
		Assert.False(Cell<UISprite>(1, "Background").enabled || Cell<BoxCollider>(1, "Background").enabled);
		Assert.True(m.nextArrow.activeSelf && m.previousArrow.activeSelf);
		// Three more clicks reach the page holding level 13, the last one, where the next arrow is
		// hidden.
		for (int i = 0; i < 3; i++) m.OnNextButtonClick();
		Assert.True(Cell<UISprite>(13, "Background").enabled);
		Assert.False(m.nextArrow.activeSelf); Assert.True(m.previousArrow.activeSelf);
		m.OnPreviousButtonClick();
		Assert.Equal(4, EncryptedPlayerPrefs.GetInt("CurrentRow", 0));
		Assert.True(m.nextArrow.activeSelf && m.previousArrow.activeSelf);
		// Reloading the grid opens the saved page, the one holding level 10.
		scene = n => Grid();
		Application.LoadLevel("Level Selection");
		Host.Step(Frame);
		Assert.True(Cell<UISprite>(10, "Background").enabled);
		Assert.False(Cell<UISprite>(13, "Background").enabled || Cell<UISprite>(1, "Background").enabled);
	}

	[Fact]
	public void OpenALevelOrGoBack()
	{
		LevelMaster m = Grid();
		scene = n => { if (n == "Level Selection") m = Grid(); };
		Host.Step(Frame);
		m.OnLevelClick(Cell<Transform>(2, "Background").gameObject);
		Host.Step(Frame);
		// The music is destroyed within a frame, while the level load waits until about 0.2 s
		// later.
		Assert.True(GameObject.Find("Music") == null);
		Assert.Empty(loads);
		Run(0.2f);
		Assert.Equal(new[] { "Level 2" }, loads);
		Application.LoadLevel("Level Selection");
		Host.Step(Frame);
		m.OnArrowBackClick();
		Run(0.2f);
		// Index 2 because index 1 is the reload of the grid; the music survives under its renamed
		// name.
		Assert.Equal("Main Menu", loads[2]);
		Assert.NotNull(GameObject.Find("MusicLevelSelection"));
		Application.LoadLevel("Level Selection");
		Host.Step(Frame);
		Escape();
		Assert.Equal("Main Menu", loads[4]);
	}

	[Fact]
	public void Results()
	{
		ScoreTable.currentTime = "00:01:35"; ScoreTable.currentMoves = "40";
		ScoreTable.percentage = 3.5f; ScoreTable.currentLevelName = "Level 5";
		ScoreTable s = Table();
		To(0.2f);
		// The rows appear one after another at about 0.2, 0.3 and 0.4 s.
		Assert.Equal("TIME : 00:01:35", Text(s.timeSprite));
		Assert.True(s.timeSprite.activeSelf); Assert.False(s.movesSprite.activeSelf);
		To(0.3f);
		Assert.Equal("MOVES : 40", Text(s.movesSprite));
		Assert.True(s.movesSprite.activeSelf); Assert.False(s.percentageSprite.activeSelf);
		To(0.4f);
		// The percentage counts up, showing 0% at first and then values with two decimals until it
		// reaches 3.50.
		Assert.Equal("SUCCESS : 0%", Text(s.percentageSprite));
		To(0.5f);
		Assert.Equal("SUCCESS : 1.00%", Text(s.percentageSprite));
		Assert.False(s.nextLevelButton.activeSelf);
		To(1f);
		Assert.Equal("SUCCESS : 3.50%", Text(s.percentageSprite));
		Assert.True(s.levelSelectionButton.activeSelf && s.restartLevelButton.activeSelf && s.nextLevelButton.activeSelf);
		// The home button stays hidden because the level is not Level 30.
		Assert.False(s.homeButton.activeSelf);
	}

	[Fact]
	public void AfterLevel30HomeReplacesNextOnlyInNormalMode()
	{
		foreach (bool timeAttack in new[] { false, true })
		{
			// Clearing the host between the two passes keeps the first table from being found in
			// the second.
			Host.Clear();
			TimeAttackMode.isTimeAttackMode = timeAttack;
			ScoreTable.currentLevelName = "Level 30"; ScoreTable.percentage = 1;
			ScoreTable s = Table();
			Run(1f);
			Assert.Equal(timeAttack, s.nextLevelButton.activeSelf);
			Assert.Equal(!timeAttack, s.homeButton.activeSelf);
		}
	}

	[Fact]
	public void ResultButtons()
	{
		ScoreTable.currentLevelName = "Level 5"; ScoreTable.nextLevelName = "Level 6";
		ScoreTable s = Table();
		scene = n => s = Table();
		Host.Step(Frame);
		foreach (Action click in new Action[] { () => s.OnRestartClick(), () => s.OnNextClick(),
			() => s.OnLevelSelectionClick(), () => s.OnHomeClick(), () => s.OnRestartTimeAttackClick() })
		{
			int count = loads.Count;
			click();
			Host.Step(Frame);
			Assert.Equal(count, loads.Count);
			Run(0.2f);
		}
		Assert.Equal(new[] { "Level 5", "Level 6", "Level Selection", "Main Menu", "Level 1" }, loads);
		// Restarting time attack also resets the span to 1:00:01.
		Assert.Equal(new TimeSpan(1, 0, 1), TimeAttackMode.timeAttackSpan);
	}

	[Fact]
	public void NextMovesTheSavedPageOnAtRowStarts()
	{
		LevelMaster.currentRow = 3;
		ScoreTable s = Table();
		scene = n => s = Table();
		// Level 8 leaves row 3 unchanged, levels 7, 13, 19 and 25 set rows 2, 3, 4 and 5, and
		// level 20 keeps row 4; each row is also saved under "CurrentRow".
		foreach (var (next, row) in new[] { ("Level 8", 3), ("Level 7", 2), ("Level 13", 3), ("Level 19", 4), ("Level 20", 4), ("Level 25", 5) })
		{
			ScoreTable.nextLevelName = next;
			Host.Step(Frame);
			s.OnNextClick();
			Assert.Equal(row, LevelMaster.currentRow);
			Assert.Equal(row, EncryptedPlayerPrefs.GetInt("CurrentRow", 0));
			Run(0.2f);
			Assert.Equal(next, loads[loads.Count - 1]);
		}
	}

	// Ann's pair, as LeaderboardShowsBothRankings saves it; saving it again leaves the store as the other tests expect it.
	[Fact]
	public void SubmitAScore()
	{
		ScoreTable s = Table();
		Host.Step(Frame);
		s.OnPlayerType();
		// With an empty name the submit collider is disabled and the label greyed.
		Assert.False(s.submitCollider.enabled);
		Assert.True(s.submitLabel.color == Color.gray);
		s.inputField.value = "Ann";
		s.OnPlayerType();
		Assert.True(s.submitCollider.enabled);
		Assert.True(s.submitLabel.color == Color.white);
		Assert.Equal(UILabel.Effect.Outline, s.submitLabel.effectStyle);
		ScoreTable.currentDoubleTime = 95.5; ScoreTable.currentMoves = "40";
		s.OnSubmitClick();
		// Submitting requests the Leaderboard scene at once, without a delay, and saves the typed
		// name.
		Assert.Equal(new[] { "Leaderboard" }, loads);
		Assert.Equal("Ann", EncryptedPlayerPrefs.GetString("PlayerName", ""));
	}

	[Fact]
	public void LeaderboardShowsBothRankings()
	{
		ScoreTable s = Table();
		Leaderboard b = null;
		scene = n => { if (n == "Leaderboard") b = Board(); else s = Table(); };
		foreach (var (name, time, moves) in new[] { ("Ann", 95.5, "40"), ("Bob", 80.0, "55") })
		{
			Application.LoadLevel("Score Table");
			Host.Step(Frame);
			s.inputField.value = name; ScoreTable.currentDoubleTime = time; ScoreTable.currentMoves = moves;
			s.OnSubmitClick();
			Assert.Equal("Leaderboard", loads[loads.Count - 1]);
		}
		Host.Step(Frame);
		Assert.Equal("Best Players Time", b.titleLabel.text);
		// The time ranking lists the lower time first, formatted as hours, minutes and seconds:
		// 80.0 s shows as 00:01:20 and 95.5 s as 00:01:35.
		Assert.Equal("1- Bob", Row(b, 0)); Assert.Equal("00:01:20", Row(b, 0, "RankScoreLabel"));
		Assert.Equal("2- Ann", Row(b, 1)); Assert.Equal("00:01:35", Row(b, 1, "RankScoreLabel"));
		// The name submitted last is the saved player, so its row is the one marked red.
		Assert.Equal("Your rank is 1/2", b.playerRankLabel.text);
		Assert.True(Red(b, 0)); Assert.False(Red(b, 1));
		// After 1.5 s the board switches to moves, lower counts first, and a third row with no
		// player reads Undefined.
		Run(1.5f);
		Assert.Equal("Best Players Moves", b.titleLabel.text);
		Assert.Equal("1- Ann", Row(b, 0)); Assert.Equal("40", Row(b, 0, "RankScoreLabel"));
		Assert.Equal("2- Bob", Row(b, 1)); Assert.Equal("55", Row(b, 1, "RankScoreLabel"));
		Assert.Equal("Your rank is 2/2", b.playerRankLabel.text);
		Assert.True(Red(b, 1)); Assert.False(Red(b, 0));
		Assert.Equal("3- Undefined", Row(b, 2));
		b.OnBackClick();
		Run(0.2f);
		Assert.Equal("Main Menu", loads[loads.Count - 1]);
	}

	[Fact]
	public void LeaderboardMarksOnlyRanksWithinMaxPlayers()
	{
		Leaderboard.InitializeLeaderboardService();
		foreach (var (name, time, moves) in new[] { ("Ann", 95.5, 40.0), ("Bob", 80.0, 55.0) })
		{
			Leaderboard.SavePlayerScore("PlayerTime", name, time);
			Leaderboard.SavePlayerScore("PlayerMoves", name, moves);
		}
		EncryptedPlayerPrefs.SetString("PlayerName", "Ann");
		Leaderboard b = Board();
		// With one row shown, the player's rank of 2 on time is not marked, and the second row
		// reads Undefined.
		b.maxPlayers = 1;
		Host.Step(Frame);
		Assert.Equal("Your rank is 2/2", b.playerRankLabel.text);
		Assert.False(Red(b, 0) || Red(b, 1));
		Assert.Equal("2- Undefined", Row(b, 1));
		Run(1.5f);
		Assert.Equal("Your rank is 1/2", b.playerRankLabel.text);
		Assert.True(Red(b, 0));
		// The saved name is read again at the next switch, so a name with no score gives "not
		// found" and no row is marked.
		EncryptedPlayerPrefs.SetString("PlayerName", "Zed");
		Run(1.5f);
		Assert.Equal("Your rank is not found.", b.playerRankLabel.text);
		Assert.False(Red(b, 0));
	}

	[Fact]
	public void LeaderboardWithoutKeyCountsDownAndRetries()
	{
		Leaderboard.apiKey = "";
		Leaderboard b = Board();
		Host.Step(Frame);
		Assert.Equal("Please check your connection.", b.titleLabel.text);
		// The countdown runs on absolute times: the notice at 2 s, "3" at 3 s, "1" at 5 s, and
		// then the connection message again at 6 s.
		To(2f);
		Assert.Equal("Reconnecting in...", b.titleLabel.text);
		To(3f);
		Assert.Equal("3", b.titleLabel.text);
		To(5f);
		Assert.Equal("1", b.titleLabel.text);
		To(6f);
		Assert.Equal("Please check your connection.", b.titleLabel.text);
		// Rows with no data show Undefined and "?".
		Assert.Equal("1- Undefined", Row(b, 0)); Assert.Equal("?", Row(b, 0, "RankScoreLabel"));
		Assert.Equal("Your rank is not found.", b.playerRankLabel.text);
		Escape();
		Assert.Equal(new[] { "Main Menu" }, loads);
	}

	[Fact]
	public void Credits()
	{
		// The Music object exists so that the test can check that the credits screen removes it.
		Make("Music");
		CreditsStart c = Sfx("Credits").AddComponent<CreditsStart>();
		Transform t = c.transform;
		c.loadingLabel = Label("Loading", null);
		c.loadingLabel.enabled = false;
		c.graphicsTitleLabel = Label("GraphicsTitle", t); c.graphicsLabel = Label("Graphics", t);
		c.programmingTitleLabel = Label("ProgrammingTitle", t); c.programmingLabel = Label("Programming", t);
		c.audioTitleLabel = Label("AudioTitle", t); c.audioLabel = Label("Audio", t);
		c.audioSprite = Make("AudioSprite", t).AddComponent<UISprite>();
		c.clickButtonSFX = Clip("Click");
		// With changeTime 2 the labels change near 2 s and again near 4 s: the audio section is
		// hidden on the second page and back on the third.
		c.changeTime = 2;
		Host.Step(Frame);
		Assert.True(GameObject.Find("Music") == null);
		To(1.9f);
		Assert.True(c.audioLabel.enabled);
		To(2.5f);
		Assert.Equal("Excutive Producer", c.graphicsTitleLabel.text);
		Assert.False(c.audioLabel.enabled || c.audioSprite.enabled);
		To(4.5f);
		Assert.Equal("Graphics & Level Design", c.graphicsTitleLabel.text);
		Assert.True(c.audioLabel.enabled && c.audioSprite.enabled);
		c.OnArrowBackClick();
		Host.Step(Frame);
		// The back arrow defers its load, so nothing is requested until about 0.2 s later.
		Assert.Empty(loads);
		Run(0.2f);
		Assert.Equal(new[] { "Main Menu" }, loads);
	}
}
