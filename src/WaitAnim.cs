using System;
using UnityEngine;

// A bunch of wait commands
public static class WaitAnim
{
	/// <summary>
	/// Wait for t
	/// </summary>
	public static SeqAnim Wait(float t, Action<SeqAnim> act)
	{
		var seq = new SeqAnim (SeqAnim.Mode.Sequential);
		var seqStart = new WaitStartAnim ();
		seq.Add (seqStart);
		
		act (seq);
		
		seq.Add (new WaitEndAnim (t, seqStart));
		return seq;
	}
}
