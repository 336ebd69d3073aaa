using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine.Events;

public class QualeniaPrefabAnim : QualeniaAnim
{
	public GameObject prefab;
	public override IQualeniaAnim CreateAnim()
	{
		return new DelegateAnim(() =>
		{
			Instantiate(prefab);
		});
	}
}
