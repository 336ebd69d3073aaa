/*
 * Each frame, shows the target object only while the animation controller reports no animation
 * running, and hides it otherwise.
 */
using UnityEngine;

public class DisableDuringAnimationScript : MonoBehaviour {
    public QualeniaAnimController animController;
    public GameObject target;

    public void Update()
    {
        target.SetActive(!animController.IsAnimating);
    }
	
}
