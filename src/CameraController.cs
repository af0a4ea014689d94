/*
 * Runs the level camera. Start initializes each player controller, then the GUI, caches child
 * targets and effects, and starts an intro that plays a sped-up clip, may orbit a full turn around
 * worldPivot, then activates levelStart. Afterwards UpdateCamera eases the camera behind target
 * and RotateAround turns it 90 degrees over several frames, with isOrbiting, isRotating and
 * isMoving flagging each phase. While lerpVortex is set, Update sweeps the vortex effect,
 * restarting the level partway through and returning control at the end.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
	public static CameraController instance;
	public AudioSource startingMusicAudio;
	public AudioClip vortexIntroSFX, vortexRestartSFX, levelMusic;
	public LayerMask boundaryLayerMask, collisionLayerMask;
	public GameObject levelStart;
	public float collisionRadius = 0.85f, sphereCastLength = 1.0f, distance = 10f, height = 5f, smoothSlerp = 10f, smoothDamping = 1f, zoomSpeed = 20f, rotateTime = 3f, orbitSpeed = 50.0f, orbitAccleration = 200.0f, minRotateDistance = 1.25f, rotateSpeed = 10f;	
	public Transform worldPivot;
	internal Transform target;
	internal bool isOrbiting = true, isRotating, isMoving, lerpVortex;
	internal Transform myTransform, levelMapCamera;
	internal AudioSource myAudio;
	internal BlurEffect blur;
	private Vector3 velocity = Vector3.zero;
	internal bool canRestart;
	internal VortexEffect vortex;
	/// <summary>
	/// Horizontal vortex centre; it starts at -1 and is put back to -1 when a sweep ends, so each
	/// sweep starts from the same place.
	/// </summary>
	private float vortexValue = -1;
	private Transform[] targets = new Transform[3];
	internal Vector3 lastForwardDirection = Vector3.forward;

	void Start ()
	{
		myTransform = transform;

		for (int i = 0; i < GameMaster.instance.playerControllers.Length; i++)
			GameMaster.instance.playerControllers [i].Initialize ();
			
		GUIMaster.instance.Initialize ();

		for (int i = 0; i < targets.Length; i++)
			targets [i] = myTransform.FindChild ("Target" + i);

		myAudio = audio;
		blur = GetComponent <BlurEffect> ();
		vortex = GetComponent <VortexEffect> ();

		StartCoroutine (OrbitAround ());
	}

	void Update ()
	{
		if (lerpVortex)
			LerpVortex (1);
	}

	void OnDrawGizmos ()
	{
		if (myTransform)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere (myTransform.position, collisionRadius);
		}
	}

	void OnDrawGizmosSelected ()
	{
		if (myTransform)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere (myTransform.position, collisionRadius);
		}
	}

	void LerpVortex (float vortexSpeed)
	{
		// With speed 1 the value climbs one unit per second: from -1 it reaches 0.1 after 1.1
		// seconds and 2.0 after 3 seconds.
		vortexValue += vortexSpeed * Time.deltaTime;
		vortex.center = new Vector2 (vortexValue, vortex.center.y);
		
		// canRestart is cleared right after, so the restart fires once per sweep.
		if (vortexValue >= 0.1f && canRestart)
		{
			GUIMaster.instance.RestartLevel ();
			canRestart = false;
		}
		else if (vortexValue >= 2.0f)
		{
			vortexValue = -1;
			vortex.enabled = false;
			lerpVortex = false;
			
			for (int i = 0; i < GameMaster.instance.playerControllers.Length; i++)
				GameMaster.instance.playerControllers [i].canControl = true;
			
			GameMaster.instance.selectedPlayerController.renderer.material.SetTexture ("_Illum", GameMaster.instance.selectedPlayerController.selected);
			GUIMaster.isRestartPressed = false;
			GUIMaster.instance.ShowGUI (true);
			
			if (TimeAttackMode.isTimeAttackMode)
				GameMaster.instance.timeAttackMode.runAttackTimer = true;
		}
	}

	public void UpdateCamera ()
	{
		isMoving = true;
		Vector3 newPos = Vector3.zero;

		// The first facing component past 0.25 in either sign picks the side, placing the camera
		// distance units back on that axis and height above; e.g. forward (0, -0.77, 0.64) puts it
		// at target z minus distance. If no component passes, newPos stays at the origin.
		if (lastForwardDirection.z < -0.25f)
			newPos = new Vector3 (target.position.x, target.position.y + height, target.position.z + distance);
		else if (lastForwardDirection.x < -0.25f)
			newPos = new Vector3 (target.position.x + distance, target.position.y + height, target.position.z);
		else if (lastForwardDirection.z > 0.25f)
			newPos = new Vector3 (target.position.x, target.position.y + height, target.position.z - distance);
		else if (lastForwardDirection.x > 0.25f)
			newPos = new Vector3 (target.position.x - distance, target.position.y + height, target.position.z);

		// velocity is a field so SmoothDamp keeps its speed between calls; each call covers only
		// part of the way.
		myTransform.position = Vector3.SmoothDamp (myTransform.position, newPos, ref velocity, smoothDamping);

		float dist = Vector3.Distance (myTransform.position, newPos);

		if (dist <= minRotateDistance)
		{
			isMoving = false;
			ClampAngle ();
		}
	}

	public IEnumerator RotateAround (int rotateDirection, bool isLocal)
	{
		// The sphere cast probes toward the side the turn swings to; if it hits walkable geometry
		// no turn happens, but lastForwardDirection and isRotating are still updated below.
		if (!Physics.SphereCast (new Ray (myTransform.position, targets [0].right * -rotateDirection), collisionRadius, sphereCastLength, GameMaster.instance.walkableLayerMask))
		{
			Vector3 targetPosition = isLocal ? myTransform.position : target.position;
			isRotating = true;

			//sets the position and rotation to what it'll be at the end of the rotation
			//only used in this for loop, then reset to original
			Quaternion startRotation = myTransform.rotation;
			Vector3 startPosition = myTransform.position;
			myTransform.RotateAround (targetPosition, Vector3.up, rotateDirection * 90);
			ClampAngle ();
			Quaternion endRotation = myTransform.rotation;
			Vector3 endPosition = myTransform.position;

			//resetting the rotation and position to the start
			myTransform.rotation = startRotation;
			myTransform.position = startPosition;

			// Degrees per second: rotateTime 3 gives 30, so the turn takes about three seconds.
			float rate = 90 / rotateTime;

			//lerps the rotation back into place
			for (float t = 0; t < 90; t += Time.deltaTime * rate)
			{
				yield return null;
				// t grows by the same amount as the angle turned, so the loop ends after at least
				// 90 degrees; the saved end pose then overwrites any overshoot.
				myTransform.RotateAround (targetPosition, Vector3.up, rotateDirection * rate * Time.deltaTime);
			}

			ClampAngle ();
			myTransform.rotation = endRotation;
			myTransform.position = endPosition;
		} 
		
		lastForwardDirection = myTransform.forward;
		isRotating = false;
	}

	IEnumerator OrbitAround ()
	{
		myAudio.pitch = 1.7f;
		PlayMusic (vortexIntroSFX, 0.5f, false);
		yield return new WaitForSeconds (2.0f);
		myAudio.pitch = 1.0f;
		
		if (!TimeAttackMode.isTimeAttackMode)
			startingMusicAudio.Play ();

		isOrbiting = true;

		// A restart or time attack skips the full orbit and activates levelStart at once.
		if (!GUIMaster.isRestartPressed && !TimeAttackMode.isTimeAttackMode)
			StartCoroutine (Rotate ());
		else
		{
			isOrbiting = false;
			levelStart.SetActive (true);
		}
	}

	void ClampAngle ()
	{
		Vector3 newEulerAngles = myTransform.eulerAngles;
		// Pitch is fixed at 50 and roll at 0, and yaw is rounded to the nearest multiple of 90:
		// 134 becomes 90 and 136 becomes 180.
		newEulerAngles.x = 50;
		newEulerAngles.y = Mathf.Round (newEulerAngles.y / 90) * 90;
		newEulerAngles.z = 0;
		myTransform.eulerAngles = newEulerAngles;
	}

	public void PlayMusic (AudioClip music, float volume, bool loop)
	{
		if (startingMusicAudio.isPlaying)
			startingMusicAudio.mute = true;

		myAudio.Stop ();
		myAudio.clip = music;
		myAudio.volume = volume;
		myAudio.loop = loop;
		myAudio.Play ();
	}

	IEnumerator Rotate ()
	{
		float angle = 0, rotateAmount = 0;

		while (angle < 360)
		{
			yield return null;
			
			if (Input.GetMouseButton (0) || Input.GetButton ("JoystickNextPlayer"))
			{
				rotateAmount = orbitAccleration * Time.deltaTime;
				
				// The last step is trimmed so the total is exactly 360: at angle 350 a step of 15
				// becomes 10.
				if (angle + rotateAmount > 360)
					rotateAmount = 360 - angle;

				myTransform.RotateAround (worldPivot.position, Vector3.up, rotateAmount);
			} 
			else
			{
				rotateAmount = orbitSpeed * Time.deltaTime;

				if (angle + rotateAmount > 360)
					rotateAmount = 360 - angle;
				
				myTransform.RotateAround (worldPivot.position, Vector3.up, rotateAmount);
			}
			
			angle += rotateAmount;
		}

		ClampAngle ();
		isOrbiting = false;
		levelStart.SetActive (true);
	}
}
