/*
 * Wraps a coroutine as an animation step. Start runs it on the given MonoBehaviour through a
 * wrapper coroutine, and IsEnded turns true only after the wrapped coroutine finishes, so Tick and
 * End have nothing to do.
 */
using System.Collections;
using UnityEngine;

public class CoroutineAnim : IQualeniaAnim
{

	private IEnumerator mEnumerator;
	private MonoBehaviour mBehaviour;
	private Coroutine mCoroutine;
	private bool mEnded = false;
	public CoroutineAnim(MonoBehaviour go, IEnumerator e)
	{
		mEnumerator = e;
		mBehaviour = go;
	}

	IEnumerator StartRun()
	{
		// Yielding the inner coroutine suspends this wrapper until that coroutine completes, and
		// only then is the end flag set.
		yield return mBehaviour.StartCoroutine(mEnumerator);
		mEnded = true;
	}

	public void Start()
	{
		mBehaviour.StartCoroutine(StartRun());
	}

	public void Tick()
	{

	}

	public void End()
	{

	}

	public bool IsEnded
	{
		get { return mEnded; }
	}

	public void CreateDebug(GameObject o)
	{
		o.name = " CoroutineAnim";
	}
	public override string ToString()
	{
		return string.Format("[CoroutineAnim]");
	}
}
