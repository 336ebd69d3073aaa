/*
 * Lets animation components hold named object and string parameters that they read when building
 * their animations. A component with parameterSource set forwards every lookup to that source, so
 * a parent sequence can serve one parameter list to all its children. Only a component without a
 * source may create entries. Setters create a missing name on demand, while getters return null
 * for it. PlayAnim builds the animation and passes it to the helper.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class QualeniaAnimParameter
{
	public string name;
	public GameObject objectValue;
	public string stringValue;
}

public class QualeniaAnim : MonoBehaviour
{
	public QualeniaAnimHelper controller;
	public QualeniaAnim parameterSource;
	public List<QualeniaAnimParameter> parameters = new List<QualeniaAnimParameter>();

	public QualeniaAnimParameter GetParameter(string param, bool create = false)
	{
		if (parameterSource != null)
		{
			if (create)
				throw new UnityException("parameterSource must be null to set parameters");
			return parameterSource.GetParameter(param, create);
		}
		// This is a linear search by exact name, so if a name appears twice, the first match wins.
		foreach (var p in parameters)
		{
			if (p.name == param)
				return p;
		}
		if (create)
		{
			QualeniaAnimParameter o = new QualeniaAnimParameter
			{
				name = param
			};
			parameters.Add(o);
			return o;
		}
		return null;
	}

	public virtual IQualeniaAnim CreateAnim()
	{
		throw new UnityException("Not implememnted");
	}

	public void SetTargetParameter(GameObject o)
	{
		SetObjectParameter("target", o);
	}

	public GameObject GetTargetParameter()
	{
		return GetObjectParameter("target");
	}

	public void SetObjectParameter(string param, GameObject o)
	{
		QualeniaAnimParameter p = GetParameter(param, true);
		p.objectValue = o;
	}

	public GameObject GetObjectParameter(string param)
	{
		var p = GetParameter(param);
		return p != null ? p.objectValue : null;
	}
	
	public string GetStringParameter(string param)
	{
		var p = GetParameter(param);
		return p != null ? p.stringValue : null;
	}

	public void SetStringParameter(string param, string o)
	{
		QualeniaAnimParameter p = GetParameter(param, true);
		p.stringValue = o;
	}

	public void SetStringValueParameter(string o)
	{
		SetStringParameter("stringValue", o);
	}

	public string GetStringValueParameter()
	{
		return GetStringParameter("stringValue");
	}

	public void PlayAnim()
	{
		controller.Add(CreateAnim());
	}

}
