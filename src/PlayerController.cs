/*
 * Controls one colored cube that moves by tipping over an edge, with cells 2 units wide. Flip
 * takes an input direction. PrepareFlip picks the move direction, rotation axis and pivot edge,
 * and CanFlip raycasts around the cube to refuse the move, mark it as a climb or mark it as a
 * drop. The Flip coroutine then animates the rotation around the pivot. The cube's color decides
 * which lasers and floor tiles it may cross: White is never stopped by a laser and lands on any
 * floor except Black. The direction, axis, pivot and isClimbable fields carry state between these
 * steps, and Reset and the end of the coroutine clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {
  /// <summary>
  /// CanFlip and ColorTrail cast these values by number to Floor.ColorType, so the numbers must
  /// match that enum's colors.
  /// </summary>
  public enum ColorType
  {
    Red   = 0,
    Green = 1,
    Blue  = 2,
    White = 3
  }
  public ColorType colorType;
  public Texture2D normal, selected;
  public float moveSpeed = 0.5f,
               climbSpeed = 0.25f;
  public bool canPlayLaserSFX = true;

  public AudioClip flipSFX, unableSFX;

  internal Transform myTransform;
  internal AudioSource myAudio;

  public bool isInsideLaser;
  internal List<LaserProjector> hittenLaserProjectors = new List<LaserProjector>();

  /// <summary>
  /// pivot is built with += in PrepareFlip, so it must be zero before each move. Reset(true) and
  /// the end of the Flip coroutine restore that.
  /// </summary>
  private Vector3 direction, pivot, axis;
  private float laserOffset = 2;

  private bool isClimbable;
  private Vector3 startPosition;
  private ColorType startColor;
  
  /// <summary>
  /// isFlipping lasts for the whole animation. CanFlip reads isLifting and isFlipping on other
  /// cubes before climbing onto them.
  /// </summary>
  internal bool isFlipping, canControl, isLifting;

  /// <summary>
  /// Flip and Reset use the transform, audio source and start state cached here, so this must run
  /// before either of them.
  /// </summary>
  public void Initialize()
  {
    myTransform = transform;
    myAudio = audio;

    startPosition = myTransform.position;
    startColor = colorType;
    
    ColorTrail();
  }

  private void Start()
  {
    canControl = true;
  }

  private void LateUpdate()
  {
    if (GameMaster.instance.isGamePaused || GameMaster.instance.isGameEnded) return;

    if (GUIMaster.instance.triggeredButton == GUIMaster.TriggeredButton.Directions && !CameraController.instance.isRotating)
    {
      CameraController.instance.UpdateCamera();
    }
  }

  private void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.magenta;
    Gizmos.DrawCube(pivot, new Vector3(0.5f, 0.5f, 0.5f));
  }

  public void Reset()
  {
    myTransform.position = startPosition;

    colorType = startColor;
    // A White start color leaves the material color unchanged.
    switch (colorType)
    {
      case ColorType.Red:
        renderer.material.color = Color.red;
        break;
      case ColorType.Green:
        renderer.material.color = Color.green;
        break;
      case ColorType.Blue:
        renderer.material.color = Color.blue;
        break;
    }

    isInsideLaser = false;
    isClimbable = false;
  }

  public void Flip(Vector3 inputDirection)
  {
    // PrepareFlip must run before CanFlip, because CanFlip reads direction and pivot.
    if (canControl && !isFlipping)
    {
      PrepareFlip(inputDirection);
      if (CanFlip())
      {
        if (!TimeAttackMode.isTimeAttackMode) GameMaster.instance.runTimer = true;
        
        // The move counter goes up only for a flip that passes CanFlip: the total count in time
        // attack, the per-level count otherwise.
        GUIMaster.instance.movesLabel.text = (TimeAttackMode.isTimeAttackMode) ? (++TimeAttackMode.TotalMoves).ToString()
          : (++GameMaster.instance.PlayerMoves).ToString();
        myAudio.PlayOneShot(flipSFX);
        StartCoroutine(Flip());
      }
    }
  }

  #region Flip
  /// <summary>
  /// Every refusal goes through Reset(true), which plays the unable clip and clears pivot.
  /// Reset(false) accepts a climb onto the block ahead. aboveTarget is one cell ahead and one cell
  /// up, and casts from it find what the cube would land on.
  /// </summary>
  private bool CanFlip()
  {
    if (isFlipping) return Reset(true);

    RaycastHit hit;
    Vector3 aboveTarget = myTransform.position + direction * 2 + Vector3.up * 2;
    
    // With no walkable surface below the target within 100 units, the move would leave the board.
    if (!Physics.Raycast(aboveTarget, -Vector3.up, 100f, GameMaster.instance.walkableLayerMask)) return Reset(true);

    if (GameMaster.instance.supportLasers)
    {
      RaycastHit[] hits = null;
      
      if (Physics.Raycast(aboveTarget, -Vector3.up, out hit, 100f, GameMaster.instance.walkableLayerMask))
      {
        // A difference of 4 between the cube's rounded height and the landing object's marks a
        // one-cell drop. Lasers 2 units below the cube in that column then block the drop unless
        // the colors match or the cube is White.
        int differenceY = Mathf.RoundToInt(myTransform.position.y) - Mathf.RoundToInt(hit.transform.position.y);

        if (differenceY == 4)
        {
          hits = Physics.RaycastAll(aboveTarget, -Vector3.up, 100f, GameMaster.instance.laserLayerMask);
          if (hits != null && hits.Length > 0)
          {
            for (int i = 0; i < hits.Length; i++)
            {
              hit = hits[i];

              differenceY = Mathf.RoundToInt(myTransform.position.y) - Mathf.RoundToInt(hit.transform.position.y);
              if (differenceY == 2 && hit.transform != null && hit.transform.tag == "Laser")
              {
                ColorType colorType = hit.transform.parent.GetComponent<LaserProjector>().colorType;
                if (this.colorType != colorType && this.colorType != ColorType.White) return Reset(true);
              }
            }
          }
        }
      }
      else
      {
        hits = Physics.RaycastAll(aboveTarget, -Vector3.up, 100f, GameMaster.instance.laserLayerMask);
        if (hits != null && hits.Length > 0)
        {
          for (int i = 0; i < hits.Length; i++)
          {
            hit = hits[i];

            int differenceY = Mathf.RoundToInt(myTransform.position.y) - Mathf.RoundToInt(hit.transform.position.y);
            if (differenceY == 2 && hit.transform != null && hit.transform.tag == "Laser")
            {
              ColorType colorType = hit.transform.parent.GetComponent<LaserProjector>().colorType;
              if (this.colorType != colorType && this.colorType != ColorType.White) return Reset(true);
            }
          }
        }
      }

      // When a block stands directly ahead, a climb is blocked by a laser just above the cube or
      // by a beam crossing the upper cell ahead.
      if (Physics.Raycast(myTransform.position, direction, out hit, 2, GameMaster.instance.walkableLayerMask))
      {
        if (Physics.Raycast(myTransform.position, Vector3.up, out hit, 2, GameMaster.instance.laserLayerMask)
          && hit.transform != null
          && hit.transform.tag == "Laser")
        {
          ColorType colorType = hit.transform.parent.GetComponent<LaserProjector>().colorType;
          if (this.colorType != colorType && this.colorType != ColorType.White)
          {
            return Reset(true);
          }
        }

        hits = Physics.RaycastAll(myTransform.position + Vector3.up * 2,
          direction, 2, GameMaster.instance.laserLayerMask);
        if (hits != null && hits.Length > 0)
        {
          for (int i = 0; i < hits.Length; i++)
          {
            hit = hits[i];

            if (hit.transform != null && hit.transform.tag == "Laser")
            {
              ColorType colorType = hit.transform.parent.GetComponent<LaserProjector>().colorType;
              if (this.colorType != colorType && this.colorType != ColorType.White)
              {
                return Reset(true);
              }
            }
          }
        }
      }
      else
      {
        // With nothing ahead, any beam of another color crossing the next 2 units blocks the move.
        hits = Physics.RaycastAll(myTransform.position, direction, 2,
          GameMaster.instance.laserLayerMask);
        if (hits != null && hits.Length > 0)
        {
          for (int i = 0; i < hits.Length; i++)
          {
            hit = hits[i];

            if (hit.transform != null && hit.transform.tag == "Laser")
            {
              ColorType colorType = hit.transform.parent.GetComponent<LaserProjector>().colorType;
              if (this.colorType != colorType && this.colorType != ColorType.White)
              {
                return Reset(true);
              }
            }
          }
        }
      }

      // While inside a beam, moving along a parallel beam of another color is refused, unless a
      // block ahead turns the move into a climb.
      if (isInsideLaser)
      {
        for (int i = 0; i < hittenLaserProjectors.Count; i++)
        {
          LaserProjector laserProjector = hittenLaserProjectors[i];
          if (laserProjector.IsParallelWith(direction)
            && this.colorType != laserProjector.colorType
            && this.colorType != ColorType.White
            && !Physics.Raycast(myTransform.position, direction, 2, GameMaster.instance.walkableLayerMask))
          {
            return Reset(true);
          }
        }
      }

      RaycastHit[] allHits =
          Physics.RaycastAll(myTransform.position, direction, 2, GameMaster.instance.laserLayerMask);
      if (allHits != null && allHits.Length > 0)
      {
        for (int i = 0; i < allHits.Length; i++)
        {
          hit = allHits[i];
          // Only beam surfaces facing the cube (normal opposite to direction) count here.
          if (hit.normal == -direction)
          {
            ColorType colorType = hit.transform.parent.GetComponent<LaserProjector>().colorType;
            if (this.colorType != colorType
              && this.colorType != ColorType.White
              && !Physics.Raycast(myTransform.position, direction, 2, GameMaster.instance.walkableLayerMask))
            {
              return Reset(true);
            }
          }
        }
      }
    }

    // A cube can't move while another cube sits on top of it.
    if (Physics.Raycast(myTransform.position, Vector3.up, 2, GameMaster.instance.playerLayerMask))
    {
      return Reset(true);
    }
    // A solid block 2 units up and ahead blocks both a plain flip and a climb.
    if (Physics.Raycast(myTransform.position + Vector3.up * 2, direction, 2, GameMaster.instance.walkableLayerMask))
    {
      return Reset(true);
    }

    if (Physics.Raycast(aboveTarget, -Vector3.up, out hit, 100f, GameMaster.instance.walkableLayerMask)
      && hit.transform != null)
    {
      if (hit.transform.tag == "Player" && hit.transform.GetComponent<PlayerController>().isLifting)
      {
        return Reset(true);
      }

      // Worked case: a difference above 4 is a drop of more than one cell and is refused. Exactly
      // 4 becomes a 180 degree flip down the edge, unless walkable geometry is found two steps
      // ahead around the cube's height.
      int differenceY = Mathf.RoundToInt(myTransform.position.y) - Mathf.RoundToInt(hit.transform.position.y);
      if (differenceY > 4)
      {
        return Reset(true);
      }
      else if (differenceY == 4)
      {
        if (Physics.Raycast(aboveTarget + direction * 2 - Vector3.up * 2, -Vector3.up, 2, GameMaster.instance.walkableLayerMask))
          return Reset(true);
        if (Physics.Raycast(aboveTarget + direction * 2, -Vector3.up, 2, GameMaster.instance.walkableLayerMask))
          return Reset(true);

        isClimbable = true;
      }
    }

    if (Physics.Raycast(aboveTarget, -Vector3.up, out hit, 100f, GameMaster.instance.walkableLayerMask) && hit.transform != null
      && hit.transform.tag == "Floor")
    {
      Floor.ColorType floorColorType = hit.transform.GetComponent<Floor>().colorType;

      // For example, a Red cube can't land on Green but a White one can, and no cube lands on
      // Black.
      if ((floorColorType != (Floor.ColorType)colorType && colorType != ColorType.White && floorColorType != Floor.ColorType.White)
        || floorColorType == Floor.ColorType.Black)
      {
        return Reset(true);
      }
    }

    // A cube with walkable blocks both within 2 above and within 2 below is wedged and can't tip.
    if (Physics.Raycast(myTransform.position, Vector3.up, 2, GameMaster.instance.walkableLayerMask)
      && Physics.Raycast(myTransform.position, -Vector3.up, 2, GameMaster.instance.walkableLayerMask)) return Reset(true);

    // A climb onto the block ahead needs free space 4 units up, nothing behind at either level and
    // nothing above the block. The block's color must also allow it, or it must be another cube
    // that is neither lifting nor flipping.
    if (Physics.Raycast(myTransform.position, direction, out hit, 2, GameMaster.instance.walkableLayerMask))
    {
      if (Physics.Raycast(myTransform.position, Vector3.up, 4, GameMaster.instance.walkableLayerMask))
        return Reset(true);
      if (Physics.Raycast(myTransform.position, -direction, 2, GameMaster.instance.walkableLayerMask))
        return Reset(true);
      if (Physics.Raycast(myTransform.position + Vector3.up * 2, -direction, 2, GameMaster.instance.walkableLayerMask))
        return Reset(true);
      if (Physics.Raycast(myTransform.position + Vector3.up * 4, direction, 2, GameMaster.instance.walkableLayerMask))
        return Reset(true);

      if (hit.transform != null && hit.transform.tag == "Player")
      {
        if (hit.transform.GetComponent<PlayerController>().isLifting
         || hit.transform.GetComponent<PlayerController>().isFlipping)
          return Reset(true);
        
        return Reset(false);
      }
      if (hit.transform != null && hit.transform.tag == "Floor")
      {
        // A Lifter tile can't be climbed while another cube is within 4 units above this one.
        if (hit.transform.name == "Lifter" && Physics.Raycast(myTransform.position, Vector3.up, 4, GameMaster.instance.playerLayerMask))
          return Reset(true);

        Floor.ColorType floorColorType = hit.transform.GetComponent<Floor>().colorType;
        if (floorColorType == (Floor.ColorType)colorType || colorType == ColorType.White || floorColorType == Floor.ColorType.White)
          return Reset(false);
        
        return Reset(true);
      }
    }

    // A plain move reaches here. isClimbable may still be true from the drop case.
    return true;
  }

  /// <summary>
  /// The end pose is computed by applying the whole rotation at once and snapping it with
  /// ClampAngle. The start pose is then restored and animated, and at the end the precomputed pose
  /// is set so per-frame drift is discarded.
  /// </summary>
  private IEnumerator Flip()
  {
    isFlipping = true;

    Quaternion startRotation = myTransform.rotation;
    Vector3 startPosition = myTransform.position;

    float speed = moveSpeed, degrees = 90;

    if (isClimbable)
    {
      degrees = 180;
      speed = climbSpeed;

      isClimbable = false;
    }

    myTransform.RotateAround(pivot, axis, degrees);
    ClampAngle();

    Quaternion endRotation = myTransform.rotation;
    Vector3 endPosition = myTransform.position;

    myTransform.rotation = startRotation;
    myTransform.position = startPosition;

    // speed acts as a duration in seconds. For example, moveSpeed 0.5 gives 90/0.5 = 180 degrees
    // per second, about 0.5 s, and a climb with 0.25 gives 720 degrees per second for 180 degrees.
    float rate = degrees / speed;

    // The last step can overshoot the target angle, and the end pose set below corrects it.
    for (float i = 0; i < degrees; i += Time.deltaTime * rate)
    {
      yield return null;

      myTransform.RotateAround(pivot, axis, rate * Time.deltaTime);
    }

    ClampAngle();
    myTransform.rotation = endRotation;
    myTransform.position = endPosition;

    pivot = Vector3.zero;
    isFlipping = false;
    ColorTrail();
  }

  /// <summary>
  /// Only in the level named Level Bonus 3, and only when no cube lies directly below, this
  /// repaints each Floor within 4 units below to the cube's color.
  /// </summary>
  private void ColorTrail()
  {
    if (Application.loadedLevelName != "Level Bonus 3") return;

    if (Physics.Raycast(myTransform.position, -Vector3.up, 2, GameMaster.instance.playerLayerMask)) return;
    RaycastHit[] hits = Physics.RaycastAll(myTransform.position, -Vector3.up, 4, GameMaster.instance.walkableLayerMask);

    foreach (RaycastHit hit in hits)
    {
      if (hit.transform.tag == "Floor")
      {
        Floor floor = hit.transform.GetComponent<Floor>();
        if ((int)floor.colorType != (int)colorType)
        {
          floor.colorType = (Floor.ColorType)colorType;
          if (hit.transform.renderer)
          {
            switch (floor.colorType)
            {
              case Floor.ColorType.Red:
                hit.transform.renderer.material.color = Color.red;
                break;
              case Floor.ColorType.Green:
                hit.transform.renderer.material.color = Color.green;
                break;
              case Floor.ColorType.Blue:
                hit.transform.renderer.material.color = Color.blue;
                break;
              case Floor.ColorType.White:
                hit.transform.renderer.material.color = Color.white;
                break;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Rounds each Euler angle to the nearest multiple of 90, so 89.7 becomes 90 and 181 becomes 180.
  /// </summary>
  private void ClampAngle()
  {
    Vector3 angle = myTransform.eulerAngles;

    angle.x = Mathf.Round(angle.x / 90) * 90;
    angle.y = Mathf.Round(angle.y / 90) * 90;
    angle.z = Mathf.Round(angle.z / 90) * 90;

    myTransform.eulerAngles = angle;
  }

  /// <summary>
  /// The order of the checks settles diagonal input. For example, (-0.5, 0, 0.5) fails the first
  /// check and moves toward -x. Input under the 0.25 threshold on both axes defaults to +x. Each
  /// pivot is the cube's bottom edge on the side it tips toward.
  /// </summary>
  private void PrepareFlip(Vector3 inputDirection)
  {
    if (inputDirection.z < -0.25f)
    {
      direction = -Vector3.forward;
      axis = -Vector3.right;
      pivot += myTransform.position - new Vector3(0, 1, 1);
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
  /// Passing false raises the pivot 2 units to the cube's top front edge and sets isClimbable, so
  /// the coroutine rolls 180 degrees at climbSpeed onto the block. Passing true plays the unable
  /// clip only when the source is idle.
  /// </summary>
  private bool Reset(bool reset)
  {
    if (reset)
    {
      if (!myAudio.isPlaying)
      {
        myAudio.clip = unableSFX;
        myAudio.Play();
      }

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
  #endregion

  /// <summary>
  /// The coroutine is started on this component, so it stops if this object is disabled or
  /// destroyed.
  /// </summary>
  private void EndGame()
  {
    StartCoroutine(GameMaster.instance.EndGame());
  }
}
