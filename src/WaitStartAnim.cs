/*
 * Records when a wait begins and finishes at once, so the sequence moves straight on to the
 * animations that follow.
 */
using UnityEngine;

// Start waiting
public class WaitStartAnim : IQualeniaAnim
{
	public float StartTime;
	
	public void Start ()
	{
		StartTime = Time.time;
	}
	
	public void Tick ()
	{
	}
	
	public void End ()
	{
	}
	
	public void CreateDebug(GameObject o)
	{
		o.name = "WaitStart";
	}
	
	public bool IsEnded {
		get {
			return true;
		}
	}
}
