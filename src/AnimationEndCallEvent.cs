/*
 * Animator state hooks. Entering one state destroys the animated object. Entering another tells
 * its UIHintLabel to slide out after a delay. Leaving a third reports the hint's end to
 * UIHintLabel.
 */
using UnityEngine;

public class OnEnterSnapShotEnd : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Destroy(animator.gameObject);
    }
}

public class OnHintShowEnd : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.GetComponent<UIHintLabel>().DelaySlideOut();
    }
}

public class OnHintHideEnd : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.GetComponent<UIHintLabel>().endOfEvent();
    }
}
