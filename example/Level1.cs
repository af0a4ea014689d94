using UnityEngine;

/// <summary>
/// Builds "Level 1" as its scene holds it: a floor of 4 x 3 tiles, a red, a green and a blue cube
/// side by side at x 0, their goals two cells ahead at x 4, the GameMaster, GUIMaster and main
/// camera objects with the references their components look up.
/// </summary>
public static class Level1
{
	public const int FloorLayer = 8, PlayerLayer = 9, LaserLayer = 10;

	public static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}

	public static GameObject Make(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent) go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	/// <summary>An object carrying an Animation whose default clip sends one function at the given time.</summary>
	public static Animation Animated(GameObject go, string functionName, float time)
	{
		Animation animation = go.AddComponent<Animation>();
		animation.clip = new AnimationClip();
		animation.clip.AddEvent(new AnimationEvent { functionName = functionName, time = time });
		return animation;
	}

	public static GameObject Tile(Vector3 position)
	{
		GameObject tile = Make("Tile");
		tile.tag = "Floor";
		tile.layer = FloorLayer;
		tile.transform.position = position;
		tile.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		tile.AddComponent<Renderer>();
		tile.AddComponent<Floor>();
		return tile;
	}

	public static PlayerController Cube(string name, PlayerController.ColorType colorType, Vector3 position, Color color)
	{
		GameObject cube = Make(name);
		cube.tag = "Player";
		cube.layer = PlayerLayer;
		cube.transform.position = position;
		cube.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		cube.AddComponent<Renderer>().material.color = color;
		cube.AddComponent<AudioSource>();
		Animated(cube, "EndGame", 0.5f);
		PlayerController player = cube.AddComponent<PlayerController>();
		player.enabled = false;
		player.colorType = colorType;
		player.normal = new Texture2D(1, 1);
		player.selected = new Texture2D(1, 1);
		player.flipSFX = Clip("Flip");
		player.unableSFX = Clip("Unable");
		return player;
	}

	public static UILabel Label(string name, Transform parent)
	{
		return Make(name, parent).AddComponent<UILabel>();
	}

	public static void Build()
	{
		for (int x = 0; x < 4; x++)
			for (int z = 0; z < 3; z++)
				Tile(new Vector3(x * 2, 0, z * 2));

		GameObject gameMasterObject = Make("GameMaster");
		gameMasterObject.AddComponent<AudioSource>();
		GameMaster gameMaster = gameMasterObject.AddComponent<GameMaster>();
		gameMaster.enabled = false;
		gameMasterObject.AddComponent<TimeAttackMode>();
		gameMaster.topMoves = 6;
		gameMaster.playerLayerMask = 1 << PlayerLayer;
		gameMaster.walkableLayerMask = (1 << FloorLayer) | (1 << PlayerLayer);
		gameMaster.laserLayerMask = 1 << LaserLayer;
		gameMaster.selectPlayerSFX = Clip("Select");
		gameMaster.levelCompletedSFX = Clip("Completed");
		gameMaster.timeAttackUnlockedSFX = Clip("Unlocked");
		gameMaster.timeAttackUnlocked = Make("TimeAttackUnlocked", null, false);

		string[] names = { "Red", "Green", "Blue" };
		Color[] colors = { Color.red, Color.green, Color.blue };
		for (int i = 0; i < 3; i++)
		{
			PlayerController.ColorType colorType = (PlayerController.ColorType)i;
			gameMaster.playerControllers[i] = Cube(names[i] + "Cube", colorType, new Vector3(0, 2, i * 2), colors[i]);

			GameObject goal = Make(names[i] + "Goal");
			goal.transform.position = new Vector3(4, 2, i * 2);
			BoxCollider goalBox = goal.AddComponent<BoxCollider>();
			goalBox.isTrigger = true;
			goal.AddComponent<AudioSource>().clip = Clip("Goal");
			goal.AddComponent<GoalTrigger>().colorType = colorType;

			GameObject emitter = Make(names[i] + "GoalParticles", goal.transform);
			emitter.AddComponent<ParticleSystem>();
			gameMaster.goalsParticleEmitters[i] = emitter.transform;
		}
		gameMaster.selectedPlayerController = gameMaster.playerControllers[0];
		gameMaster.endMiddleGoal = GameObject.Find("GreenGoal").transform;

		GameObject guiObject = Make("GUIMaster");
		guiObject.AddComponent<AudioSource>();
		GUIMaster gui = guiObject.AddComponent<GUIMaster>();
		gui.enabled = false;
		gui.clickButtonSFX = Clip("Click");
		gui.rotateButtonSFX = Clip("Rotate");
		Transform panel = guiObject.transform;
		gui.top = Make("Top", panel);
		gui.topRight = Make("TopRight", panel);
		gui.topLeft = Make("TopLeft", panel);
		gui.center = Make("Center", panel);
		gui.bottom = Make("Bottom", panel);
		gui.bottomRight = Make("BottomRight", panel);
		gui.bottomLeft = Make("BottomLeft", panel);
		gui.timerLabel = Label("TimerLabel", gui.top.transform);
		gui.timerLabel.text = "00:00:00";
		gui.movesLabel = Label("MovesLabel", gui.topLeft.transform);
		gui.movesLabel.text = "0";
		gui.normalMode = Make("NormalMode", gui.bottomRight.transform);
		gui.pauseSprite = Make("PauseSprite", gui.normalMode.transform).AddComponent<UISprite>();
		gui.pauseSprite.spriteName = "PauseSprite";
		Make("RestartSprite", gui.normalMode.transform);
		gui.helpSprite = Make("HelpSprite", gui.normalMode.transform);
		gui.timeAttackRestartSprite = Make("TimeAttackRestartSprite", gui.bottomRight.transform);
		gui.pause = Make("Pause", panel, false);
		gui.loading = Make("Loading", panel, false);
		gui.quitConfirmation = Make("QuitConfirmation", panel, false);
		gui.timeAttackDialogue = Make("TimeAttackDialogue", panel, false);
		gui.timeOut = Make("TimeOut", panel, false);
		gui.timeOut.AddComponent<TimeOutHandler>();
		gui.fadeSprite = Make("FadeSprite", panel);

		GameObject cameraObject = Make("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(3, 7, -8);
		cameraObject.transform.eulerAngles = new Vector3(50, 0, 0);
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioSource>();
		cameraObject.AddComponent<BlurEffect>().enabled = false;
		cameraObject.AddComponent<VortexEffect>().enabled = false;
		CameraController cameraController = cameraObject.AddComponent<CameraController>();
		cameraController.vortexIntroSFX = Clip("VortexIntro");
		cameraController.vortexRestartSFX = Clip("VortexRestart");
		cameraController.levelMusic = Clip("LevelMusic");
		for (int i = 0; i < 3; i++)
			Make("Target" + i, cameraObject.transform);
		GameObject startingMusic = Make("StartingMusic", cameraObject.transform);
		cameraController.startingMusicAudio = startingMusic.AddComponent<AudioSource>();
		cameraController.startingMusicAudio.clip = Clip("StartingMusic");
		cameraController.worldPivot = Make("WorldPivot").transform;
		cameraController.worldPivot.position = new Vector3(3, 0, 2);
		GameObject levelStart = Make("LevelStart", cameraObject.transform, false);
		Animated(levelStart, "OnLevelStarted", 1f);
		levelStart.AddComponent<LevelStart>();
		cameraController.levelStart = levelStart;
	}
}
