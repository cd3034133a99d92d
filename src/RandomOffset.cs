using UnityEngine;

public class RandomOffset : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Restarts the state at a random normalised time between 0 and 1, so identical animators
		// do not play in sync.
		animator.Play(stateInfo.tagHash, layerIndex, Random.Range((float)0, (float)1));
	}
}
