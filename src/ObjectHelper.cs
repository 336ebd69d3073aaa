/*
 * Reads an object's public property by name through reflection and returns its ToString text.
 */
using UnityEngine;

public static class ObjectHelper
{
	public static string GetString(object o, string prop)
	{
		return o.GetType().GetProperty(prop).GetValue(o, null).ToString();

	}
}
