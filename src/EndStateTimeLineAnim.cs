/*
 * Entering this animator state advances the timeline UI one step.
 */
using UnityEngine;

public class EndStateTimeLineAnim : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        UIManager.Instance.timeLineUI.setNext();
    }

}
