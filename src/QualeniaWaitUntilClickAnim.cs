using System;
using System.Collections;
using com.belvaro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class QualeniaWaitUntilClickAnim : QualeniaAnim
{
	/// <summary>
	/// Object to show when we are waiting
	/// </summary>
	public GameObject show;
	
	/// <summary>
	/// Invoke when we are hiding the waiting object
	/// </summary>
	public UnityEvent onHide;
	
	/// <summary>
	/// Maximum time to wait...
	/// </summary>
	public float duration = 1;

	public QualeniaWaitUntilClickAnim() {
	}

	/// <summary>
	/// Creates the animation
	/// </summary>
	public override IQualeniaAnim CreateAnim ()
	{
		return new CoroutineAnim (this, WaitCoroutine (duration));
	}
	
	private IEnumerator WaitCoroutine(float maxWait)
	{
		show.SetActive(true);
		float startTime = Time.time;
		while (show.activeInHierarchy && Time.time - startTime < maxWait) {
			yield return null;
		}
		show.SetActive(false);
		onHide.Invoke();
	}
}
