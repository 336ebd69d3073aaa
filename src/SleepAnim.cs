using UnityEngine;

/// <summary>
/// A sleep animator where the game will wait for a number of seconds
/// </summary>
public class SleepAnim : IQualeniaAnim
{
	public float EndTime;
	public float duration;
	
	public SleepAnim (float d)
	{
		this.duration = d;
	}
	
	public void Start ()
	{
		EndTime = Time.time + duration;
	}
	
	public void Tick ()
	{
	}
	
	public void End ()
	{
	}
	
	public void CreateDebug(GameObject o)
	{
		o.name = "Sleep " + duration;
	}
	
	public bool IsEnded {
		get {
			return Time.time >= EndTime;
		}
	}
	
}
