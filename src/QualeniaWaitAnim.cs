/*
 * Builds timed waits with WaitAnim.Wait and an empty action, so each sequence holds only the start
 * and end markers.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualeniaWaitAnim : QualeniaAnim
{	
	public float duration = 1;
	
	/// <summary>
	/// Creates the animation
	/// </summary>
	public override IQualeniaAnim CreateAnim ()
	{
		return WaitAnim.Wait (duration, seq2 => {});
	}
	
	public static IQualeniaAnim Delay(float time) {
		return WaitAnim.Wait(time, seq2 => {});
	}
}
