using UnityEngine;
using UnityEngine.UI;

public class QualeniaSleepAnim : QualeniaAnim
{	
	public float duration;
	
	/// <summary>
	/// Creates the animation
	/// </summary>
	public override IQualeniaAnim CreateAnim ()
	{
		return new SleepAnim (duration);
	}
}
