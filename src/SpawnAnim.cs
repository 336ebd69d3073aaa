/*
 * Builds its inner animation only at Start by calling the delegate, then forwards Tick, End and
 * IsEnded to the result. The description only names the debug object.
 */
using UnityEngine;

public class SpawnAnim : IQualeniaAnim
{
	public delegate IQualeniaAnim SpawnDelegate();

	public SpawnDelegate dlg;

	public IQualeniaAnim spawn;

	public string description;

	public SpawnAnim(SpawnDelegate p, string desc)
	{
		dlg = p;
		description = desc;
	}

	public void Start()
	{
		spawn = dlg();
		spawn.Start();
	}

	public void Tick()
	{
		spawn.Tick();
	}

	public void End()
	{
		spawn.End();
	}

	public bool IsEnded
	{
		get { return spawn.IsEnded; }
	}

	public void CreateDebug(GameObject o)
	{
		o.name = description + " SpawnAnim";
	}
}
