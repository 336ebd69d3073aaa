using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine.Events;

[Serializable]
public class QualeniaEventAnimTarget : UnityEvent<GameObject>
{

}

[Serializable]
public class QualeniaEventAnimString : UnityEvent<string>
{

}

public class QualeniaEventAnim : QualeniaAnim
{
	public UnityEvent perform;

	public QualeniaEventAnimTarget performTarget;

	public QualeniaEventAnimString performString;

	public string targetParameter;


	public override IQualeniaAnim CreateAnim()
	{
		GameObject target = null;
		if (!string.IsNullOrEmpty(targetParameter))
		{
			target = GetObjectParameter(targetParameter);
		}
		if (target == null)
			target = GetTargetParameter();

		String stringValue = GetStringValueParameter();
		return new DelegateAnim(() =>
		{
			if (stringValue != null)
				performString.Invoke(stringValue);
			if (target != null)
			{
				com.belvaro.QualeniaLogger.Log("Executing EventAnim " +  gameObject.name + " against " + target.name);
				performTarget.Invoke(target);
			}
			perform.Invoke();
		}, name);
	}
}
