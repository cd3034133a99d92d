/*
 * Counts the animator's DeltaTime float down by frame time on each update of this state, and stops
 * once it goes negative.
 */
using UnityEngine;

public class TileObjectAnimationBehavior : StateMachineBehaviour 
{
    //OnStateUpdate is called every frame
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        float deltaTime = animator.GetFloat("DeltaTime");
        if (deltaTime < 0)
            return;

        deltaTime -= Time.deltaTime;
        animator.SetFloat("DeltaTime", deltaTime);
    }

}
