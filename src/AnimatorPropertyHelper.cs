/*
 * Passes a bool or int to one named Animator parameter, falling back to the Animator on the same
 * object when none is assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatorPropertyHelper : MonoBehaviour {
    public Animator animator;
    public string property;

    public void Awake() {
        if (animator == null) {
            animator = gameObject.GetComponent<Animator>();
        }
    }

    public void SetBool(bool v) {
        animator.SetBool(property, v);
    }

    public void SetInt(int v) {
        animator.SetInteger(property, v);
    }
}
