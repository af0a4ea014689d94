/*
 * Rolls a cube a quarter turn over one of its lower edges, or a half turn when it climbs, on a
 * grid of 2-unit steps. Flip is the entry point: PrepareFlip picks the roll direction, axis and
 * pivot from the input vector, CanFlip casts rays around the cube to refuse the move or mark it as
 * a climb, and the Flip coroutine animates the roll. The pivot and isClimbable fields carry state
 * between these steps. Both are cleared after each refused or finished roll, so the next
 * PrepareFlip adds onto a zero pivot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyController : MonoBehaviour
{
	public AudioClip flipSFX;

	internal Transform myTransform;
	internal AudioSource myAudio;

	/// <summary>
	/// World unit vector of the roll being checked or animated, set by PrepareFlip.
	/// </summary>
	Vector3 direction;
	/// <summary>
	/// Point that RotateAround turns the cube about. PrepareFlip adds onto it and Reset(false)
	/// raises it 2 units for a climb.
	/// </summary>
	Vector3 pivot;
	Vector3 axis;
	bool isClimbable;
	/// <summary>
	/// Spawn position captured in Initialize and restored by the public Reset.
	/// </summary>
	Vector3 startPosition;

	/// <summary>
	/// True while the Flip coroutine runs; Flip ignores new input until it clears.
	/// </summary>
	internal bool isFlipping;
	internal bool canControl;
	internal bool isInsideLaser;

	public float moveSpeed = 0.5f;
	public float climbSpeed = 0.25f;

	float laserOffset = 2f;

	internal List<LaserProjector> hittenLaserProjectors = new List<LaserProjector>();

	// Initialize script without SerializeField
	public void Initialize ()
	{
		myTransform = transform;
		myAudio = audio;
		startPosition = myTransform.position;

		// Makes an opening roll backward. It only passes the canControl check because Start sets
		// canControl before calling Initialize.
		Flip(-Vector3.forward);
	}

	void Start ()
	{
		canControl = true;
		Initialize();
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawCube(pivot, new Vector3(0.5f, 0.5f, 0.5f));
	}

	public void Reset ()
	{
		myTransform.position = startPosition;

		isInsideLaser = false;
		isClimbable = false;
	}

	public void Flip (Vector3 inputDirection)
	{
		if (!canControl || isFlipping) return;

		PrepareFlip(inputDirection);

		if (CanFlip())
		{
			// In time attack mode the move count is a running static total. Otherwise the level's
			// own counter is used and the level timer is started.
			if (TimeAttackMode.isTimeAttackMode)
			{
				GUIMaster.instance.movesLabel.text = (++TimeAttackMode.TotalMoves).ToString();
			}
			else
			{
				GameMaster.instance.runTimer = true;
				GUIMaster.instance.movesLabel.text = (++GameMaster.instance.PlayerMoves).ToString();
			}
			myAudio.PlayOneShot(flipSFX);
			StartCoroutine(Flip());
		}
	}

	bool CanFlip () // to check floor colliders surround our player cube or not
	{
		if (isFlipping) return Reset(true);

		RaycastHit forwardHit;
		// Origin one step (2 units) ahead and 2 units up, so a ray cast down from it finds the
		// floor under the target cell.
		Vector3 forwardRay = myTransform.position + direction * 2 + (Vector3.up * 2);

		// Refuses the roll when there is no walkable surface anywhere below the target cell.
		if (!Physics.Raycast(forwardRay, -Vector3.up, 100, GameMaster.instance.walkableLayerMask))
		{
			return Reset(true);
		}
		// Refuses the roll when another player-layer object sits on top of this cube within 2
		// units.
		if (Physics.Raycast(myTransform.position, Vector3.up, 2, GameMaster.instance.playerLayerMask))
		{
			return Reset(true);
		}
		// Refuses the roll when a walkable block fills the cell ahead at the upper level.
		if (Physics.Raycast(myTransform.position + Vector3.up * 2, direction, 2, GameMaster.instance.walkableLayerMask))
		{
			return Reset(true);
		}

		if (Physics.Raycast(forwardRay, -Vector3.up, out forwardHit, 100, GameMaster.instance.walkableLayerMask) && forwardHit.transform != null)
		{
			// Rounded height drop from the cube to the target floor block. For example, a cube at
			// y 4 over a floor block at y 0 gives 4.
			int forwardDifference = Mathf.RoundToInt(myTransform.position.y) - Mathf.RoundToInt(forwardHit.transform.position.y);

			if (forwardDifference > 4) // jump over 2 cubes, do not make floor gradient in 45 degrees
			{
				return Reset(true);
			}
			if (forwardDifference == 4) // jump over 2 cubes with floor gradient in 45 degrees
			{
				// A drop of exactly 4 becomes a half-turn roll only when both cells one step
				// further ahead are clear below forwardRay.
				if (Physics.Raycast(forwardRay + direction * 2 - Vector3.up * 2, -Vector3.up, 2, GameMaster.instance.walkableLayerMask))
				{
					return Reset(true);
				}
				if (Physics.Raycast(forwardRay + direction * 2, -Vector3.up, 2, GameMaster.instance.walkableLayerMask))
				{
					return Reset(true);
				}
				isClimbable = true;
			}
		}

		// Refuses the roll when the cube is pinned between walkable blocks above and below it.
		if (Physics.Raycast(myTransform.position, Vector3.up, 2, GameMaster.instance.walkableLayerMask) &&
			Physics.Raycast(myTransform.position, -Vector3.up, 2, GameMaster.instance.walkableLayerMask))
		{
			return Reset(true);
		}

		RaycastHit currentHit;

		// A walkable block directly ahead is a wall to climb. The climb is refused if anything is
		// above the cube within 4 units, behind it at either level, or ahead at 4 units up.
		if (Physics.Raycast(myTransform.position, direction, out currentHit, 2, GameMaster.instance.walkableLayerMask))
		{
			if (Physics.Raycast(myTransform.position, Vector3.up, 4, GameMaster.instance.walkableLayerMask))
			{
				return Reset(true);
			}
			if (Physics.Raycast(myTransform.position, -direction, 2, GameMaster.instance.walkableLayerMask))
			{
				return Reset(true);
			}
			if (Physics.Raycast(myTransform.position + Vector3.up * 2, -direction, 2, GameMaster.instance.walkableLayerMask))
			{
				return Reset(true);
			}
			if (Physics.Raycast(myTransform.position + Vector3.up * 4, direction, 2, GameMaster.instance.walkableLayerMask))
			{
				return Reset(true);
			}

			// A Player- or Floor-tagged wall turns the move into a climb through Reset(false),
			// which raises the pivot and returns true.
			if (currentHit.transform != null && currentHit.transform.tag == "Player")
			{
				return Reset(false);
			}
			if (currentHit.transform != null && currentHit.transform.tag == "Floor")
			{
				return Reset(false);
			}
		}
		// Nothing blocks the cell ahead, so a plain 90-degree roll goes ahead.
		return true;
	}

	IEnumerator Flip ()
	{
		isFlipping = true;

		Quaternion startRotation = myTransform.rotation;
		// This local shadows the startPosition field, so the spawn point used by Reset is not
		// changed.
		Vector3 startPosition = myTransform.position;
		float speed = moveSpeed;
		float degrees = 90;

		if (isClimbable)
		{
			degrees = 180;
			speed = climbSpeed;
			isClimbable = false;
		}

		// The full rotation is applied at once only to record the snapped end pose, and then the
		// start pose is restored before the animation begins.
		myTransform.RotateAround(pivot, axis, degrees); // rotate around so we can get end rotation and position
		ClampAngle();

		Quaternion endRotation = myTransform.rotation;
		Vector3 endPosition = myTransform.position;

		myTransform.rotation = startRotation;
		myTransform.position = startPosition;

		// The animation lasts speed seconds. A plain roll is 90 / 0.5 = 180 degrees per second for
		// 0.5 s, and a climb is 180 / 0.25 = 720 degrees per second for 0.25 s.
		float rate = degrees / speed;
		float i = 0.0f;

		while (i < degrees)
		{
			yield return null;

			myTransform.RotateAround(pivot, axis, rate * Time.deltaTime);

			i += Time.deltaTime * rate;
		}

		ClampAngle();

		// The last frame can overshoot the target angle, so the recorded end pose is set exactly.
		myTransform.rotation = endRotation;
		myTransform.position = endPosition;

		// The pivot is cleared so the next PrepareFlip does not add onto this roll's pivot.
		pivot = Vector3.zero;
		isFlipping = false;
	}

	void ClampAngle ()
	{
		Vector3 angle = myTransform.eulerAngles;

		// Each angle is rounded to a multiple of 90, so the roll keeps no drift.
		angle.x = Mathf.Round(angle.x / 90) * 90;
		angle.y = Mathf.Round(angle.y / 90) * 90;
		angle.z = Mathf.Round(angle.z / 90) * 90;

		myTransform.eulerAngles = angle;
	}

	/// <summary>
	/// Chooses the roll direction, axis and pivot from the input vector. Z is tested before x, so a
	/// diagonal input with z below -0.25 rolls backward. Input within ±0.25 on both axes rolls
	/// right.
	/// </summary>
	void PrepareFlip (Vector3 inputDirection)
	{
		// Which direction we chose
		if (inputDirection.z < -0.25f)
		{
			direction = -Vector3.forward;
			axis = -Vector3.right;

			// The pivot lies one unit below and one unit ahead of the cube's centre, which is the
			// edge the cube tips over.
			pivot += myTransform.position - new Vector3(0, 1, 1);
			// laserOffset changes sign on each roll toward negative z or negative x.
			laserOffset = -laserOffset;
		}
		else if (inputDirection.x < -0.25f)
		{
			direction = -Vector3.right;
			axis = Vector3.forward;

			pivot += myTransform.position - new Vector3(1, 1, 0);
			laserOffset = -laserOffset;
		}
		else if (inputDirection.z > 0.25f)
		{
			direction = Vector3.forward;
			axis = Vector3.right;

			pivot += myTransform.position + new Vector3(0, -1, 1);
		}
		else if (inputDirection.x > 0.25f)
		{
			direction = Vector3.right;
			axis = -Vector3.forward;

			pivot += myTransform.position + new Vector3(1, -1, 0);
		}
		else
		{
			direction = Vector3.right;
			axis = -Vector3.forward;

			pivot += myTransform.position + new Vector3(1, -1, 0);
		}
	}

	/// <summary>
	/// Reset(true) clears the pivot and climb flag and refuses the roll by returning false.
	/// Reset(false) lifts the pivot 2 units onto the wall top, marks a 180-degree climb and returns
	/// true.
	/// </summary>
	bool Reset (bool reset)
	{
		if (reset)
		{
			pivot = Vector3.zero;
			isClimbable = false;
			return false;
		}
		else
		{
			pivot += Vector3.up * 2;
			isClimbable = true;
			return true;
		}
	}

	void EndGame ()
	{
		StartCoroutine(GameMaster.instance.EndGame());
	}
}
