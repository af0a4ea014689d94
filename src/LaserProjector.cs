/*
 * Each physics step after the game starts, casts a ray from the projector along its direction
 * against the player layer. It marks each player hit up to the first one of its own color, where
 * the visible line and box collider stop. Hit players share isInsideLaser, hittenLaserProjectors
 * and canPlayLaserSFX with the projector, and ResetPlayers clears the previous step's marks before
 * new ones are set. SetupLaser, run from Start, fixes the direction, default end point and default
 * length that CastLaser and ResetLaser rely on.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserProjector : MonoBehaviour
{
	public LaserProjection laserProjection;
	public PlayerController.ColorType colorType;
	public Vector3 laserDirection = Vector3.right;

	private Transform myTransform;
	private LineRenderer laserRenderer;
	private BoxCollider laserCollider;
	private Vector3 defaultLaserPosition;
	/// <summary>
	/// Starts at 200 and is copied into defaultLaserLength by SetupLaser; CastLaser shortens it to
	/// the blocking player's distance.
	/// </summary>
	private float laserLength = 200;
	private float defaultLaserLength;
	private AudioSource myAudio;

	/// <summary>
	/// Players marked by this projector on the previous step, so ResetPlayers clears only those.
	/// </summary>
	private List<PlayerController> lastHittenPlayers = new List<PlayerController>();
	
	public enum LaserProjection
	{
		Right,
		Left,
		Forward,
		Backward,
		Upward,
		Downward
	}
	
	private void Start()
	{
		myAudio = audio;
		myTransform = transform;
		laserRenderer = myTransform.FindChild("Laser").GetComponent<LineRenderer>();
		laserCollider = laserRenderer.GetComponent<BoxCollider>();
		SetupLaser();
	}
	
	private void FixedUpdate()
	{
		if (!GameMaster.instance.isGameStarted)
		{
			return;
		}
		
		CastLaser();
	}

	private void CastLaser()
	{
		// The ray reaches laserLength + 1, so a player blocking at the shortened length from the
		// last step is still reached.
		RaycastHit[] hits = Physics.RaycastAll(myTransform.position, laserDirection, laserLength + 1, GameMaster.instance.playerLayerMask);
		// RaycastAll's hits come in no order; the nearest must be met first.
		System.Array.Sort(hits, (RaycastHit p1, RaycastHit p2) => p1.distance.CompareTo(p2.distance));
		// Previous marks are cleared first; a player still in the beam is re-marked below in the
		// same step, while one that left it stays unmarked.
		ResetPlayers();

		if (hits != null && hits.Length > 0)
		{
			for (int i = 0; i < hits.Length; i++)
			{
				RaycastHit hit = hits[i];

				if (hit.transform != null)
				{
					PlayerController hittenPlayer = hit.transform.GetComponent<PlayerController>();
					hittenPlayer.isInsideLaser = true;

					if (!hittenPlayer.hittenLaserProjectors.Contains(this))
					{
						hittenPlayer.hittenLaserProjectors.Add(this);
					}

					if (!lastHittenPlayers.Contains(hittenPlayer))
					{
						lastHittenPlayers.Add(hittenPlayer);
					}

					// A same-colored player blocks the beam. A player 3 units away sets the length
					// and collider to 3 and ends the line at the hit point. The return skips
					// farther hits.
					if (colorType == hittenPlayer.colorType)
					{
						// The sound plays once, then waits until ResetPlayers rearms it while the
						// player is outside every laser.
						if (hittenPlayer.canPlayLaserSFX)
						{
							myAudio.PlayOneShot(myAudio.clip);

							hittenPlayer.canPlayLaserSFX = false;
						}

						// While the player flips, the full default length is kept.
						laserLength = hittenPlayer.isFlipping ? defaultLaserLength : hit.distance;
						SetLaserBounds();
						laserRenderer.SetPosition(1, hit.point);
						return;
					}
					else
					{
						// A different color does not block: the laser is reset and the loop goes
						// on, so a farther same-colored player can still shorten it.
						ResetLaser();
					}
				}
			}
		}
		else
		{
			ResetLaser();
		}
	}

	private void SetupLaser()
	{
		laserRenderer.SetPosition(0, myTransform.position);
		switch (laserProjection)
		{
			case LaserProjection.Right:
				defaultLaserPosition = new Vector3(laserLength, myTransform.position.y, myTransform.position.z);
				laserDirection = Vector3.right;
				break;
			case LaserProjection.Left:
				defaultLaserPosition = new Vector3(-(laserLength - 4), myTransform.position.y, myTransform.position.z);
				laserDirection = -Vector3.right;
				break;
			case LaserProjection.Forward:
				defaultLaserPosition = new Vector3(myTransform.position.x, myTransform.position.y, laserLength);
				laserDirection = Vector3.forward;
				break;
			case LaserProjection.Backward:
				defaultLaserPosition = new Vector3(myTransform.position.x, myTransform.position.y, -laserLength);
				laserDirection = -Vector3.forward;
				break;
			case LaserProjection.Upward:
				defaultLaserPosition = new Vector3(myTransform.position.x, laserLength, myTransform.position.z);
				laserDirection = Vector3.up;
				break;
			case LaserProjection.Downward:
				defaultLaserPosition = new Vector3(myTransform.position.x, -laserLength, myTransform.position.z);
				laserDirection = -Vector3.up;
				break;
		}

		defaultLaserLength = laserLength;
	}

	private void ResetLaser()
	{
		laserLength = defaultLaserLength;
		SetLaserBounds();
		// Length and collider return to default first; the line end moves to the default point
		// only if no same-colored player lies on the full-length ray.
		RaycastHit[] hits = Physics.RaycastAll(myTransform.position, laserDirection, laserLength + 1, GameMaster.instance.playerLayerMask);

		if (hits != null && hits.Length > 0)
		{
			for (int i = 0; i < hits.Length; i++)
			{
				RaycastHit hit = hits[i];

				if (hit.transform != null)
				{
					PlayerController hittenPlayer = hit.transform.GetComponent<PlayerController>();

					if (colorType == hittenPlayer.colorType)
					{
						return;
					}
				}
			}
		}

		laserRenderer.SetPosition(1, defaultLaserPosition);
	}

	private void ResetPlayers()
	{
		for (int i = 0; i < GameMaster.instance.playerControllers.Length; i++)
		{
			PlayerController pc = GameMaster.instance.playerControllers[i];

			// Rearms the sound only for same-colored players not inside a laser while restart is
			// not pressed; this runs before the flag is cleared below, so a player this projector
			// hit last step is not rearmed yet.
			if (!pc.isInsideLaser && pc.colorType == colorType && !GUIMaster.isRestartPressed)
			{
				pc.canPlayLaserSFX = true;
			}

			if (lastHittenPlayers.Contains(pc))
			{
				pc.isInsideLaser = false;
				lastHittenPlayers.Remove(pc);
				pc.hittenLaserProjectors.Remove(this);
			}
		}
	}

	private void SetLaserBounds()
	{
		// The center sits half the length along the beam, so a Forward length of 3 gives size z 3
		// and center z 1.5, spanning 0 to 3 from the projector.
		switch (laserProjection)
		{
			case LaserProjection.Right:
				laserCollider.size = new Vector3(laserLength, 1, 0.1f);
				laserCollider.center = new Vector3(laserLength * 0.5f, 0, 0);
				break;
			case LaserProjection.Left:
				laserCollider.size = new Vector3(-laserLength, 1, 0.1f);
				laserCollider.center = new Vector3(-(laserLength * 0.5f), 0, 0);
				break;
			case LaserProjection.Forward:
				laserCollider.size = new Vector3(0.1f, 1, laserLength);
				laserCollider.center = new Vector3(0, 0, laserLength * 0.5f);
				break;
			case LaserProjection.Backward:
				laserCollider.size = new Vector3(0.1f, 1, -laserLength);
				laserCollider.center = new Vector3(0, 0, -(laserLength * 0.5f));
				break;
			case LaserProjection.Upward:
				laserCollider.size = new Vector3(1, laserLength, 1);
				laserCollider.center = new Vector3(0, laserLength * 0.5f, 0);
				break;
			case LaserProjection.Downward:
				laserCollider.size = new Vector3(1, -laserLength, 1);
				laserCollider.center = new Vector3(0, -(laserLength * 0.5f), 0);
				break;
		}
	}

	/// <summary>
	/// Compares absolute components, so opposite directions count as parallel: (1,0,0) matches
	/// (-1,0,0).
	/// </summary>
	public bool IsParallelWith(Vector3 direction)
	{
		return Abs(laserDirection) == Abs(direction);
	}

	/// <summary>
	/// Sorts a copy by distance and returns the name of the nearest hit with this projector's
	/// color, or an empty string if none matches.
	/// </summary>
	private string GetClosestPlayerName(RaycastHit[] hits)
	{
		List<RaycastHit> sortedHits = new List<RaycastHit>(hits);
		sortedHits.Sort((RaycastHit p1, RaycastHit p2) => p1.distance.CompareTo(p2.distance));

		for (int i = 0; i < sortedHits.Count; i++)
		{
			if (sortedHits[i].transform.GetComponent<PlayerController>().colorType == colorType)
			{
				return sortedHits[i].transform.name;
			}
		}

		return string.Empty;
	}

	private Vector3 Abs(Vector3 vector)
	{
		return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
	}
}
