using System;
using UnityEngine;

/// <summary>
/// Does the engine's part for "Level 1": builds and loads it, runs frames at 60 a second until the
/// game has started, then plays the commands read from standard input.
/// </summary>
public static class Program
{
	const float Frame = 1f / 60f;

	static readonly string[] commands = { "up", "down", "left", "right", "next", "rotate-left", "rotate-right", "pause", "restart", "quit" };
	static readonly string[] buttons = { "KeyboardUp", "KeyboardDown", "KeyboardLeft", "KeyboardRight", "KeyboardNextPlayer", "KeyboardRotateLeft", "KeyboardRotateRight" };

	public static int Main()
	{
		Host.sceneLoader = name => { if (name == "Level 1") Level1.Build(); };
		Application.LoadLevel("Level 1");

		for (int i = 0; i < 60 * 30 && !GameMaster.instance.isGameStarted; i++)
			Host.Step(Frame);
		RunUntilStill();
		Console.WriteLine("Level 1 started. Commands: " + string.Join(", ", commands));
		Console.WriteLine(State());

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string command = line.Trim();
			int index = Array.IndexOf(commands, command);
			if (command == "quit") break;
			if (index < 0)
			{
				Console.WriteLine("Commands: " + string.Join(", ", commands));
				continue;
			}
			if (index < buttons.Length)
			{
				Input.SetButton(buttons[index], true);
				Host.Step(Frame);
				Input.SetButton(buttons[index], false);
			}
			else if (command == "pause")
				GUIMaster.instance.OnPauseClick();
			else
				GUIMaster.instance.OnRestartClick();

			RunUntilStill();
			if (Application.loadedLevelName != "Level 1")
			{
				Console.WriteLine("Loaded \"" + Application.loadedLevelName + "\": time " + ScoreTable.currentTime + ", moves " + ScoreTable.currentMoves + ", " + ScoreTable.percentage + " percent");
				return 0;
			}
			Console.WriteLine(State());
		}
		return 0;
	}

	/// <summary>Frames until no cube flips, the camera is still and no restart or level end is under way.</summary>
	static void RunUntilStill()
	{
		for (int i = 0; i < 60 * 30 && Application.loadedLevelName == "Level 1"; i++)
		{
			Host.Step(Frame);
			GameMaster gameMaster = GameMaster.instance;
			bool flipping = Array.Exists(gameMaster.playerControllers, p => p.isFlipping);
			CameraController camera = CameraController.instance;
			if (i > 10 && !flipping && !camera.isMoving && !camera.isRotating && !GUIMaster.isRestartPressed && !gameMaster.isGameEnded)
				return;
		}
	}

	static string State()
	{
		GameMaster gameMaster = GameMaster.instance;
		string cubes = "";
		foreach (PlayerController p in gameMaster.playerControllers)
		{
			Vector3 v = p.transform.position;
			cubes += string.Format(" {0} ({1:0},{2:0},{3:0})", p.colorType, v.x, v.y, v.z);
		}
		return "selected " + gameMaster.selectedPlayerController.colorType + " |" + cubes + " | moves " + GUIMaster.instance.movesLabel.text
			+ " | time " + GUIMaster.instance.timerLabel.text + " | goals " + gameMaster.GoalsActivated + (gameMaster.isGamePaused ? " | paused" : "");
	}
}
