using System.Collections;
using UnityEngine;

public class CoroutineAnim : IQualeniaAnim
{

	private IEnumerator mEnumerator;
	private MonoBehaviour mGameObject;
	private Coroutine mCoroutine;
	private bool mEnded = false;
	public CoroutineAnim(MonoBehaviour go, IEnumerator e)
	{
		mEnumerator = e;
		mGameObject = go;
	}

	IEnumerator StartRun()
	{
		yield return mGameObject.StartCoroutine(mEnumerator);
		mEnded = true;
	}

	public void Start()
	{
		mGameObject.StartCoroutine(StartRun());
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
