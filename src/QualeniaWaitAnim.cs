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
		var seq = WaitAnim.Wait (duration, seq2 => {});
		
		return seq;
	}
	
	public static IQualeniaAnim Delay(float time) {
		var seq = WaitAnim.Wait(time, seq2 => {});
		return seq;
	}
}
