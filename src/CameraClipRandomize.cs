/*
 * On each entry to its animator state, sets the Clip integer parameter to a random value from 1 to
 * 4 (the upper bound of the integer Random.Range is exclusive).
 */
using UnityEngine;

public class CameraClipRandomize : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int nclips = 4;
        animator.SetInteger("Clip", Random.Range(1,nclips+1));
    }
}
