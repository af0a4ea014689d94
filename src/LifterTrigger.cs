/*
 * Raises the player with the parent's lift animation while they stand in this trigger, and lowers
 * it when they leave; processTrigger allows one lift per visit.
 */
using UnityEngine;
using System.Collections;

public class LifterTrigger : MonoBehaviour {

	Animation lifterAnimation;
	bool isInCoroutine;
	public bool processTrigger = true;

	void Start(){
		// Start needs this trigger to have a parent with an Animation component.
		lifterAnimation = transform.parent.animation;
	}
		
	// Action in 3D
	void OnTriggerStay( Collider other ) {
		if(other.tag=="Player" && isInCoroutine == false && processTrigger == true 
		   && other.GetComponent<PlayerController>().isFlipping == false && other.GetComponent<PlayerController>().canControl == true){
			StartCoroutine( LiftUp(other) );
		}
	}
       
	void OnTriggerExit( Collider other ) {
		if(other.tag=="Player"){
			lifterAnimation.Play("LiftDown");
			// Re-arms the trigger so the next entry can lift again.
			processTrigger = true;
		}
	}
		
	IEnumerator LiftUp( Collider other ){
			other.GetComponent<PlayerController>().canControl = false;
			// Cleared here and set again only on exit, so staying inside doesn't restart the lift
			// every physics step.
			processTrigger = false;
			// Parenting carries the player along while the lift animates, with control off until
			// the 0.6 second wait ends.
			other.transform.parent = transform;
			lifterAnimation.Play("LiftUp");
			yield return new WaitForSeconds(0.6f);
			other.GetComponent<PlayerController>().canControl = true;
			other.transform.parent = null;
	}
		
	IEnumerator LiftDown( Collider other ){
			lifterAnimation.Play("LiftDown");
			yield return new WaitForSeconds(0.6f);
			processTrigger = true;
	}
}
