/*
 * Raises the player on a lift platform and lowers it again once the player has left. Each frame a
 * one-unit ray is cast upward from the TopLifter child against the player layer. When it hits,
 * player control is switched off and, once the player is not flipping, LiftUp parents the player
 * to the platform, plays the lift animation and returns control after 0.6 seconds. When the ray no
 * longer hits after a finished lift, the platform plays its down animation and accepts a new lift.
 */
using UnityEngine;
using System.Collections;

public class Lifter : MonoBehaviour
{
    public AudioClip lifterUpSFX;
    public AudioClip lifterDownSFX;

    private Animation myAnimation;

    private Transform topLifter;

    private AudioSource myAudio;

    /// <summary>
    /// checkForPlayer is false from the start of a lift until the platform has been lowered;
    /// canLiftDown is true from the end of a lift until the player leaves.
    /// </summary>
    private bool isInCoroutine;
    private bool canLiftDown;
    private bool checkForPlayer = true;

    void Start()
    {
        myAudio = audio;
        myAnimation = animation;
        topLifter = transform.FindChild("TopLifter");
    }

    void Update()
    {
        RaycastHit hit;
        if (Physics.Raycast(topLifter.position, Vector3.up, out hit, 1f, GameMaster.instance.playerLayerMask))
        {
            Transform other = hit.transform;
            PlayerController pController = other.GetComponent<PlayerController>();

            // Until a lift has finished, any player standing on the platform loses control and is
            // marked as lifting.
            if (!canLiftDown)
            {
                pController.canControl = false;
                pController.isLifting = true;
            }
            // A lift waits for any flip to end and starts only once per lowering cycle.
            if (!pController.isFlipping && !isInCoroutine && checkForPlayer)
            {
                StartCoroutine(LiftUp(other));
            }
        }
        else if (canLiftDown)
        {
            // The down sound is not played while a restart is in progress.
            if (!GUIMaster.isRestartPressed)
                myAudio.PlayOneShot(lifterDownSFX);

            myAnimation.Play("LiftDown");
            checkForPlayer = true;
            canLiftDown = false;
        }
    }

    IEnumerator LiftUp(Transform other)
    {
        myAudio.PlayOneShot(lifterUpSFX);

        PlayerController playerController = other.GetComponent<PlayerController>();

        checkForPlayer = false;
        isInCoroutine = true;
        // Parenting makes the player move with the animated platform.
        other.parent = topLifter;

        myAnimation.Play("LiftUp");

        // The player stays parented and without control for 0.6 seconds.
        yield return new WaitForSeconds(.6f);

        playerController.canControl = true;
        other.parent = null;
        isInCoroutine = false;
        canLiftDown = true;
        playerController.isLifting = false;
    }
}
