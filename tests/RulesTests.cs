/*
 * Checks gameplay rules in level scenes: cube moves and refusals, lasers, paint buckets, lifters,
 * floor colour trails, enemies, scoring, saved progress and the helpers that hide stored values.
 * Most tests start a level with StartLevel1, move cubes with Go, which selects a cube and presses
 * a key for a number of seconds, and then check the position and the moves label with Is. FloorAt,
 * Laser and Lifter add scene objects at grid points two units apart, and Rec logs the animation
 * events the lifter clips fire.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using C = PlayerController.ColorType;
using E = EncryptedPlayerPrefs;
using F = Floor.ColorType;
using G = GameLanguage;

public class RulesTests : World
{
	/// <summary>Records the animation events of the lifter clips.</summary>
	class Rec : MonoBehaviour { public string log = ""; void Up() { log += "U"; } void Down() { log += "D"; } }

	/// <summary>Selects cube i as a click on it does, then presses the key.</summary>
	static void Go(int i, string key, float seconds = 1)
	{
		GM.SelectPlayer(P(i), true);
		Press("Keyboard" + key, seconds);
	}

	static void Is(int i, float x, float y, float z, string moves)
	{
		// Unity's Vector3 == tolerates only a tiny float error, so a flip has to end exactly on
		// the grid point.
		Assert.True(P(i).transform.position == new Vector3(x, y, z));
		Assert.Equal(moves, GUIMaster.instance.movesLabel.text);
	}

	static Floor FloorAt(float x, float z)
	{
		// The ray starts at height 9 and reaches 20 units down on the floor layer only, so cubes
		// do not block it; where no floor lies below, h.transform is null and the call throws.
		Physics.Raycast(new Vector3(x, 9, z), -Vector3.up, out RaycastHit h, 20, 1 << Level1.FloorLayer);
		return h.transform.GetComponent<Floor>();
	}

	/// <summary>A projector casting towards +z, its beam in the child "Laser".</summary>
	static BoxCollider Laser(C color, Vector3 at)
	{
		GameObject go = Level1.Make("Projector"), beam = Level1.Make("Laser", go.transform);
		go.transform.position = at;
		beam.tag = "Laser";
		beam.layer = Level1.LaserLayer;
		beam.AddComponent<LineRenderer>();
		go.AddComponent<AudioSource>().clip = Level1.Clip("Hit");
		LaserProjector p = go.AddComponent<LaserProjector>();
		p.colorType = color;
		p.laserProjection = LaserProjector.LaserProjection.Forward;
		GM.supportLasers = true;
		// The returned collider's size.z is the beam length that Lasers reads.
		return beam.AddComponent<BoxCollider>();
	}

	static AnimationClip Anim(string function)
	{
		AnimationClip clip = new AnimationClip();
		// Each clip fires its single event 0.1 s in, so the Rec log changes just after the clip
		// starts.
		clip.AddEvent(new AnimationEvent { functionName = function, time = 0.1f });
		return clip;
	}

	static Rec Lifter(float z, bool trigger)
	{
		GameObject go = Level1.Make("Lifter"), top = Level1.Make("TopLifter", go.transform);
		// The top stands one cell to the right of the start at the given z, and a cube that steps
		// onto it gets that top as its parent.
		top.transform.position = new Vector3(2, 0.9f, z);
		Animation a = go.AddComponent<Animation>();
		a.AddClip(Anim("Up"), "LiftUp");
		a.AddClip(Anim("Down"), "LiftDown");
		go.AddComponent<AudioSource>();
		// Either the trigger box with LifterTrigger on the top or a Lifter on the root is added;
		// Lifters expects both set-ups to behave in the same way.
		if (trigger)
		{
			BoxCollider box = top.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1, 2, 1);
			top.AddComponent<LifterTrigger>();
		}
		else go.AddComponent<Lifter>();
		return go.AddComponent<Rec>();
	}

	[Fact]
	public void Lasers()
	{
		StartLevel1();
		BoxCollider beam = Laser(C.Red, new Vector3(2, 2, -2));
		Go(1, "Right");
		Is(1, 0, 2, 2, "0");
		Go(0, "Right");
		Is(0, 2, 2, 0, "1");
		Assert.True(P(0).isInsideLaser);
		Assert.False(P(0).canPlayLaserSFX);
		// The beam is cut at the cube, to length 1, and the laser sound cannot play again while
		// the cube stays inside.
		Assert.Equal(1f, beam.size.z);
		Go(1, "Right");
		Is(1, 2, 2, 2, "2");
		Go(0, "Right");
		Assert.True(P(1).isInsideLaser && !P(0).isInsideLaser);
		// Once cube 0 has left, the beam reaches the cube at z 2 and is back at its full length of
		// 200.
		Assert.Equal(200f, beam.size.z);
		Go(1, "Up");
		// The count stays at 3 and the position is unchanged, so this Up press was refused.
		Is(1, 2, 2, 2, "3");
		// The nearest hit counts first, though the red cube was made before the green one.
		P(0).transform.position = new Vector3(2, 2, 2);
		P(1).transform.position = new Vector3(2, 2, 0);
		Run(0.1f);
		Assert.True(P(0).isInsideLaser && P(1).isInsideLaser);
		Assert.Equal(3f, beam.size.z);
	}

	[Fact]
	public void PaintBuckets()
	{
		StartLevel1();
		GameObject bucket = Level1.Make("Bucket");
		bucket.transform.position = new Vector3(2, 2, 0);
		bucket.AddComponent<BoxCollider>().isTrigger = true;
		bucket.AddComponent<AudioSource>();
		bucket.AddComponent<PaintBacketTrigger>().colorType = C.Blue;
		Press("KeyboardRight", 0.5f);
		Color color = P(0).renderer.material.color;
		Assert.Equal(C.Blue, P(0).colorType);
		// The colour type changes at once, but the material colour is still only partly blue after
		// half a second.
		Assert.True(color.r > 0.1f && color.b < 0.9f);
		Run(1);
		color = P(0).renderer.material.color;
		Assert.True(color.r < 0.05f && color.b > 0.95f);
		float angle = bucket.transform.eulerAngles.y;
		// The bucket turns over time, and pausing the game freezes its angle.
		Assert.NotEqual(0f, angle);
		GUIMaster.instance.OnPauseClick();
		Run(0.5f);
		Assert.Equal(angle, bucket.transform.eulerAngles.y);
	}

	[Fact]
	public void Lifters()
	{
		StartLevel1();
		Rec[] rec = { Lifter(0, false), Lifter(2, true) };
		for (int i = 0; i < 2; i++)
		{
			// A 0.7 s press stops mid-ride: control is off, the cube is parented to the top and
			// only the up event has fired.
			Go(i, "Right", 0.7f);
			Assert.False(P(i).canControl);
			Assert.Equal("TopLifter", P(i).transform.parent.name);
			Assert.Equal("U", rec[i].log);
			Run(1.5f);
			Assert.True(P(i).canControl && P(i).transform.parent == null);
			Assert.Equal("U", rec[i].log);
			Go(i, "Right");
			// Each lifter adds two moves, getting on and getting off: i 0 gives "2" and i 1 gives
			// "4".
			Is(i, 4, 2, 2 * i, (2 * i + 2).ToString());
			Assert.Equal("UD", rec[i].log);
		}
	}

	[Fact]
	public void ColourTrail()
	{
		StartLevel1("Level Bonus 3");
		Assert.Equal(F.Green, FloorAt(0, 2).colorType);
		Go(0, "Right");
		Go(1, "Right");
		// In this bonus level a cube paints the floor it lands on with its own colour.
		Assert.Equal(F.Red, FloorAt(2, 0).colorType);
		Assert.Equal(F.Green, FloorAt(2, 2).colorType);
		Assert.True(FloorAt(2, 0).renderer.material.color == Color.red);
		GM.Restart();
		// Restart puts cube 0 back and turns the painted floor white again, yet the label still
		// reads 2.
		Is(0, 0, 2, 0, "2");
		Assert.Equal(F.White, FloorAt(2, 0).colorType);
		Assert.True(FloorAt(2, 0).renderer.material.color == Color.white);
		Assert.Equal(F.Red, FloorAt(0, 0).colorType);
		// i / 2 moves cubes 0, 0, 1, 1, 2, 2, giving each cube two steps to the right.
		for (int i = 0; i < 6; i++) Go(i / 2, "Right");
		Run(3);
		Assert.Equal("Score Table", Application.loadedLevelName);
		// The percentage shown on the score table is also saved under the level's key.
		Assert.Equal(ScoreTable.percentage, E.GetFloat("Level Bonus 3 Percentage"));
		Assert.True(ScoreTable.percentage > 0);
	}

	[Fact]
	public void EnemyCube()
	{
		StartLevel1();
		Transform Enemy(float z)
		{
			GameObject e = Level1.Make("Enemy");
			e.transform.position = new Vector3(6, 2, z);
			e.AddComponent<AudioSource>();
			e.AddComponent<EnemyController>();
			return e.transform;
		}
		Transform a = Enemy(4), b = Enemy(0);
		Run(1);
		// Within one second the enemy at z 4 has moved one cell to z 2, while the one at z 0 has
		// not moved.
		Assert.True(a.position == new Vector3(6, 2, 2));
		Assert.True(b.position == new Vector3(6, 2, 0));
	}

	[Fact]
	public void SavedProgress()
	{
		E.SetInt("Level 2 State", 1);
		E.SetFloat("Level 1 Percentage", 87.25f);
		E.SetString("PlayerName", "Kim42");
		// The raw PlayerPrefs strings differ from the plain values, while the encrypted readers
		// return them; keys that are missing give the supplied default, and 0 for floats.
		Assert.NotEqual("1", PlayerPrefs.GetString("Level 2 State"));
		Assert.NotEqual("87.25", PlayerPrefs.GetString("Level 1 Percentage"));
		Assert.NotEqual("Kim42", PlayerPrefs.GetString("PlayerName"));
		Assert.Equal(1, E.GetInt("Level 2 State", 0));
		Assert.Equal(87.25f, E.GetFloat("Level 1 Percentage"));
		Assert.Equal("Kim42", E.GetString("PlayerName", ""));
		Assert.Equal(5, E.GetInt("Level 3 State", 5));
		Assert.Equal(0f, E.GetFloat("Level 3 Percentage"));
		Assert.Equal("none", E.GetString("Nobody", "none"));
	}

	[Fact]
	public void HiddenCounters()
	{
		StartLevel1();
		Press("KeyboardRight");
		Press("KeyboardRight");
		Assert.Equal(2, GM.PlayerMoves);
		Assert.Equal(1, GM.GoalsActivated);
		// The private field does not hold the plain count 2; only the property returns it.
		Assert.NotEqual(2, typeof(GameMaster).GetField("playerMoves", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GM));
		TimeAttackMode.HardReset();
		TimeAttackMode.TotalMoves += 3;
		// After HardReset the counters read 1:00:01 and 0 moves, so += 3 gives 3.
		Assert.Equal(new[] { 1, 0, 1, 3 }, new[] { TimeAttackMode.Hours, TimeAttackMode.Minutes, TimeAttackMode.Seconds, TimeAttackMode.TotalMoves });
	}

	[Fact]
	public void Translation()
	{
		UILabel Label(G chosen, params G[] languages)
		{
			UILabel label = Level1.Label("Label", null);
			label.text = "Play";
			TextTranslator t = label.gameObject.AddComponent<TextTranslator>();
			t.language = chosen;
			t.languages = Array.ConvertAll(languages, g => new Language { language = g, text = "text " + g });
			return label;
		}
		UILabel french = Label(G.French, G.English, G.French, G.Spanish), german = Label(G.German, G.Spanish);
		Host.Step(Frame);
		Assert.Equal("text French", french.text);
		// A translator with no entry for its chosen language leaves the label's text untouched.
		Assert.Equal("Play", german.text);
	}

	[Fact]
	public void Stars()
	{
		GameMaster gm = Level1.Make("GameMaster").AddComponent<GameMaster>();
		gm.topMoves = 6;
		gm.PlayerMoves = 8;
		// 6 top moves over 8 taken gives 75 percent, which the test expects to map to 2.25 stars.
		Assert.Equal(2.25f, gm.CalculateStars(gm.CalculatePercentage()));
		Assert.Equal(new[] { 0f, 1f, 1.35f, 3f }, new[] { gm.CalculateStars(0), gm.CalculateStars(33.33f), gm.CalculateStars(45), gm.CalculateStars(100) });
	}

	[Fact]
	public void CanFlipClimbsStepsDownAndRefuses()
	{
		StartLevel1();
		Level1.Tile(new Vector3(-2, -2, 2));
		Level1.Tile(new Vector3(2, 2, 4));
		Level1.Tile(new Vector3(4, 6, 4));
		Press("KeyboardLeft", 0); // no floor
		// A zero-second press leaves the refusal sound still playing so it can be checked, and the
		// following second lets it finish.
		Assert.True(P(0).audio.isPlaying && P(0).audio.clip == P(0).unableSFX);
		Run(1);
		Is(0, 0, 2, 0, "0");
		Go(0, "Up"); // onto the green cube
		Is(0, 0, 4, 2, "1");
		Go(0, "Left"); // two levels down
		Is(0, 0, 4, 2, "1");
		Go(1, "Right"); // a cube on top
		Is(1, 0, 2, 2, "1");
		Go(2, "Right"); // onto a block
		Is(2, 2, 4, 4, "2");
		Go(2, "Right"); // the cell above ahead is taken
		Is(2, 2, 4, 4, "2");
		Go(0, "Right"); // one level down
		Is(0, 2, 2, 2, "3");
	}

	[Fact]
	public void CanFlipFloorColours()
	{
		StartLevel1();
		// Green refuses cube 0 in its starting colour, red lets it through, black refuses even a
		// white cube, and green then lets the white cube in.
		FloorAt(2, 0).colorType = F.Green;
		Go(0, "Right");
		Is(0, 0, 2, 0, "0");
		FloorAt(2, 0).colorType = F.Red;
		Go(0, "Right");
		Go(0, "Right"); // white floor
		Is(0, 4, 2, 0, "2");
		FloorAt(6, 0).colorType = F.Black;
		Go(0, "Right");
		P(0).colorType = C.White;
		Go(0, "Right");
		Is(0, 4, 2, 0, "2");
		FloorAt(4, 2).colorType = F.Green;
		Go(0, "Up");
		Is(0, 4, 2, 2, "3");
		Assert.Equal(F.Red, FloorAt(2, 0).colorType); // no trail in Level 1
	}

	[Fact]
	public void LaserRules()
	{
		StartLevel1();
		Laser(C.Blue, new Vector3(2, 2, -2));
		Go(0, "Up");
		// In its starting colour cube 0 may not step down into the blue beam, but once white it
		// can enter the beam and move along it.
		Go(0, "Right"); // down into the beam
		Is(0, 0, 4, 2, "1");
		P(0).colorType = C.White;
		Go(0, "Right");
		Is(0, 2, 2, 2, "2");
		Go(0, "Up"); // along the beam
		Is(0, 2, 2, 4, "3");
	}

	[Fact]
	public void PercentageInBothModes()
	{
		GameMaster gm = Level1.Make("GameMaster").AddComponent<GameMaster>();
		gm.topTime = 600;
		float Pc(int top, int moves)
		{
			gm.topMoves = top;
			gm.PlayerMoves = moves;
			return gm.CalculatePercentage();
		}
		// Normal mode gives 6 / 8 = 75 and 6 / 7 = 85.71 after rounding to two places; fewer moves
		// than the top count stay at 100, and a top count of 0 also gives 100.
		Assert.Equal(new[] { 75f, 85.71f, 100f, 100f }, new[] { Pc(6, 8), Pc(6, 7), Pc(6, 4), Pc(0, 9) });
		gm.topMoves = 6;
		TimeAttackMode.isTimeAttackMode = true;
		TimeAttackMode.HardReset();
		TimeAttackMode.TotalMoves = 3922;
		// In time attack the span is the start value of 1:00:01 less 2400 seconds, and together
		// with 3922 total moves the expected result is 50 percent and 1.5 stars.
		TimeAttackMode.timeAttackSpan = new TimeSpan(1, 0, 1) - TimeSpan.FromSeconds(2400);
		Assert.Equal(50f, gm.CalculatePercentage());
		Assert.Equal(1.5f, gm.CalculateStars(50));
		TimeAttackMode.TotalMoves = 980;
		TimeAttackMode.timeAttackSpan = new TimeSpan(0, 50, 1);
		Assert.Equal(100f, gm.CalculatePercentage());
	}

	[Fact]
	public void EndGameSavesProgress()
	{
		E.SetFloat("Level 7 Percentage", 90);
		E.SetFloat("Level 30 Percentage", 40);
		void End(string level, int moves, int calls)
		{
			StartLevel1(level);
			GM.PlayerMoves = moves;
			// EndGame is started several times in the same frame: for Level 7 two starts do not
			// finish the level, and the third one started afterwards does.
			for (int i = 0; i < calls; i++) GM.StartCoroutine(GM.EndGame());
			Run(0.2f);
		}
		End("Level 7", 12, 2);
		Assert.False(E.HasKey("Level 8 State"));
		GM.StartCoroutine(GM.EndGame());
		Run(0.2f);
		Assert.Equal("Score Table", Application.loadedLevelName);
		// The stored 90 stays because it is higher, while for Level 30 the stored 40 is replaced
		// by 75.
		Assert.Equal(90f, E.GetFloat("Level 7 Percentage"));
		Assert.Equal(1, E.GetInt("Level 8 State", 0));
		Assert.False(E.HasKey("Game Completed"));
		End("Level 30", 8, 3);
		Assert.Equal(75f, E.GetFloat("Level 30 Percentage"));
		Assert.Equal(1, E.GetInt("Game Completed", 0));
		// The last level sets "Game Completed" and does not unlock a level after it.
		Assert.False(E.HasKey("Level 31 State"));
	}

	[Fact]
	public void EncrypterRoundTrip()
	{
		string all = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz.";
		string code = Encrypter.Encrypt(all);
		// The code is four characters longer than the 63-character input, and the round trip
		// restores every character exactly.
		Assert.Equal(all.Length + 4, code.Length);
		Assert.Equal(all, Encrypter.Decrypt(code));
		// A space lies outside that alphabet and comes back as 0 after the round trip.
		Assert.Equal("Kim042", Encrypter.Decrypt(Encrypter.Encrypt("Kim 42")));
	}

	[Fact]
	public void VariableHiderRoundTrips()
	{
		Assert.Equal(75, VariableHider.SetVariable(1));
		// Integers round-trip for zero and negative values, and floats round-trip too.
		Assert.Equal(new[] { 0, 37, -5 }, Array.ConvertAll(new[] { 0, 37, -5 }, v => VariableHider.GetVariable(VariableHider.SetVariable(v))));
		Assert.Equal(2.5f, VariableHider.GetVariable(VariableHider.SetVariable(2.5f)));
		Assert.Equal("SVLabcSVL", VariableHider.SetVariable("abc"));
		Assert.Equal("abc", VariableHider.GetVariable(VariableHider.SetVariable("abc")));
		// A string without the wrapping markers passes through GetVariable unchanged.
		Assert.Equal("abc", VariableHider.GetVariable("abc"));
	}
}
