/*
 * Runs a time attack countdown whose clock lives in static, encoded fields that outlive scene
 * loads. Awake wires up the camera, game and GUI singletons, then removes this component unless
 * time attack is on. Start resets the clock only when no time is carried over. On each unpaused
 * frame while runAttackTimer is set, Update subtracts the frame time and writes hh:mm:ss to the
 * timer label. When time runs out, it shows the time-out panel, pauses the game and hides the GUI.
 */
using UnityEngine;
using System;

public class TimeAttackMode : MonoBehaviour {
          
	/// <summary>
	/// These are stored through VariableHider, so read them through the properties; a raw hours of
	/// 75 means 1.
	/// </summary>
	private static int hours;
	private static int minutes;
	private static int seconds;
	private static int totalMoves;

	public static bool isTimeAttackMode = false;
	public static TimeSpan timeAttackSpan;

	internal bool runAttackTimer;

	public static int Hours {
		get {
			return VariableHider.GetVariable(hours);
		}
		set {
			hours = VariableHider.SetVariable(value);
		}
	}

	public static int Minutes {
		get {
			return VariableHider.GetVariable(minutes);
		}

		set {
			minutes = VariableHider.SetVariable(value);
		}
	}

	public static int Seconds {
		get {
			return VariableHider.GetVariable(seconds);
		}

		set {
			seconds = VariableHider.SetVariable(value);
		}
	}

	public static int TotalMoves {
		get {
			return VariableHider.GetVariable(totalMoves);
		}

		set {
			totalMoves = VariableHider.SetVariable(value);
		}
	}

	void Awake() {
		CameraController.instance = Camera.main.GetComponent<CameraController>();
		GameMaster.instance = GameObject.Find("GameMaster").GetComponent<GameMaster>();
		GUIMaster.instance = GameObject.Find("GUIMaster").GetComponent<GUIMaster>();

		if (!isTimeAttackMode) {
			Destroy(this);
		}
	}

	void Start() {
	
		if (timeAttackSpan == TimeSpan.Zero) {
			HardReset();
		}
	}

	public static void HardReset() {
		// 1 h 0 min 1 s gives a span of 3601 seconds.
		hours = VariableHider.SetVariable(1);
		minutes = VariableHider.SetVariable(00);
		seconds = VariableHider.SetVariable(01);

		totalMoves = VariableHider.SetVariable(0);
		timeAttackSpan = new TimeSpan(Hours, Minutes, Seconds);
	}
	
	void Update() {
		if (!runAttackTimer || GameMaster.instance.isGamePaused) {
			return;
		}

		// if time has run out
		if (timeAttackSpan.TotalSeconds <= 0) {
			// Returning here stops the time-out panel from being shown again.
			if (GUIMaster.instance.timeOut.activeSelf) {
				return;
			}
			
			
			GUIMaster.instance.timeOut.SetActive(true);
			GameMaster.instance.isGamePaused = true;
			GUIMaster.instance.ShowGUI(false);
		}

		timeAttackSpan = timeAttackSpan.Subtract(TimeSpan.FromSeconds(Time.deltaTime));
	
		GUIMaster.instance.timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timeAttackSpan.Hours, timeAttackSpan.Minutes, timeAttackSpan.Seconds);
	}
}
