/*
 * Counts goal activations. A Player-tagged collider whose PlayerController color matches this goal
 * raises GameMaster's GoalsActivated, capped at 3, and plays the goal sound. Leaving lowers it,
 * never below 0.
 */
using UnityEngine;

public class GoalTrigger : MonoBehaviour
{
	public PlayerController.ColorType colorType;
	private AudioSource myAudio;

	private void Start()
	{
		myAudio = audio;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && other.GetComponent<PlayerController>().colorType == colorType &&
		    GameMaster.instance.GoalsActivated < 3)
		{
			GameMaster.instance.GoalsActivated++;
			myAudio.PlayOneShot(myAudio.clip);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" && other.GetComponent<PlayerController>().colorType == colorType &&
		    GameMaster.instance.GoalsActivated > 0)
		{
			GameMaster.instance.GoalsActivated--;
		}
	}
}
