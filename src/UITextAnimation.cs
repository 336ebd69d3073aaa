/*
 * Records a destination transform from a placeholder child at start-up, then builds a text
 * animation toward it for a target that can come from a named parameter.
 */
using UnityEngine;

public class UITextAnimation : QualeniaAnim {
    public Transform dest;

    public GameObject target;
	public string targetParameter;
    public TransformLocalStruct destStruct;

    public bool destroyDest = true;

    [Header("Internal")]
    public float time = 0;

    public TransformLocalStruct startPos;
    public float duration = 0.5f;

    public void Start()
    {
        // Falls back to the first child, and copies its local transform before destroying it, so
        // destStruct keeps the position after the placeholder is gone.
        if( dest == null && transform.childCount > 0 )
        {
            dest = transform.GetChild(0);
        }
        if( dest!= null )
        {
            destStruct = new TransformLocalStruct( dest);
        }
        if( destroyDest && dest != null)
        {
            Destroy(dest.gameObject);
            dest = null;
        }
    }
    public void SetTarget( GameObject t )
    {
        target = t;
    }

    public override IQualeniaAnim CreateAnim()
    {
		// A non-empty parameter name overrides any target set through SetTarget.
		if (!string.IsNullOrEmpty (targetParameter)) {
			target = GetObjectParameter(targetParameter );
		}
        return new UITextAnim(target, destStruct, duration);
    }
}
