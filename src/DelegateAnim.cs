/*
 * Runs a single callback as an instant animation step. Start invokes it and IsEnded is always
 * true, so a controller ends it in the same tick that starts it. The description only feeds debug
 * names and ToString.
 */
using UnityEngine;

public class DelegateAnim : IQualeniaAnim
{
	public delegate void PerformDelegate();

	public PerformDelegate perform;

	public string description;

	public DelegateAnim(PerformDelegate p)
	{
		perform = p;
		description = "-";
	}

	public DelegateAnim(PerformDelegate p, string desc)
	{
		perform = p;
		description = desc;
	}

	public void Start()
	{
		perform();
	}

	public void Tick()
	{
	}

	public void End()
	{

	}

	public bool IsEnded
	{
		get { return true; }
	}

	public void CreateDebug(GameObject o)
	{
		o.name = description + " DelegateAnim";
	}
	public override string ToString()
	{
		return string.Format("[DelegateAnim: Description={0}]", description);
	}
}
