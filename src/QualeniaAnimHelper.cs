/*
 * Routes animation steps either to the primary scene controller or, while inside Buffer, into a
 * given sequence. Buffer sets that sequence only while its action runs and refuses nesting. The
 * controller is looked up once and cached in the serialized field.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[Serializable]
public class QualeniaAnimHelper
{
	public QualeniaAnimController controller;

	private SeqAnim mBuffer;

	public void Buffer(SeqAnim seq, Action act)
	{
		if (mBuffer != null)
		{
			throw new UnityException("Nested Buffer() not supported");
		}
		mBuffer = seq;
		act();
		mBuffer = null;
	}

	public void Add(IQualeniaAnim anim)
	{
		if (mBuffer != null)
		{
			mBuffer.Add(anim);
		}
		else
		{
			AnimController.Add(anim);
		}
	}

	public void Add(Action act)
	{
		DelegateAnim a = new DelegateAnim(() => act());
		Add(a);
	}

	public void Add(MonoBehaviour go, IEnumerator e)
	{
		CoroutineAnim a = new CoroutineAnim(go, e);
		Add(a);
	}

	public QualeniaAnimController AnimController
	{
		get
		{
			if (controller == null)
			{
				var controllers = UnityEngine.Object.FindObjectsOfType<QualeniaAnimController>();

				// FirstOrDefault yields null when no controller is primary, which leads to the
				// exception below.
				controller = controllers.FirstOrDefault(x => x.IsPrimary); 

				if (controller == null)
					throw new UnityException("Unable to find animController");
			}
			return controller;
		}
	}
}
