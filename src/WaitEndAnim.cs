/*
 * Ends a wait measured from the paired WaitStartAnim's start time, so animations placed between
 * them count toward the same duration.
 */
using UnityEngine;

// End waiting
public class WaitEndAnim : IQualeniaAnim
{
	private float duration;
	private WaitStartAnim startAnim;
	
	public WaitEndAnim (float t, WaitStartAnim a)
	{
		duration = t;
		startAnim = a;
	}
	
	public void Start ()
	{
	}
	
	public void Tick ()
	{
	}
	
	public void End ()
	{
	}
	
	public void CreateDebug(GameObject o)
	{
		o.name = "WaitEnd " + duration;
	}
	
	public bool IsEnded {
		get {
			return Time.time >= startAnim.StartTime + duration;
		}
	}
	
}
