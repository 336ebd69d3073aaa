/*
 * Spawns an effect prefab at the source, parented to it, and gives it the target. The animation
 * counts as finished once the effect's EffectSettings reports it is destroying; Tick and End do
 * nothing.
 */
using UnityEngine;

public class EffectAnim : IQualeniaAnim
{
    public GameObject prefab;
    public GameObject source;
    public GameObject target;
    public Vector3 startPosition;

    private GameObject mEffect;
    private EffectSettings mSettings;

    public void Start()
    {
        mEffect = Object.Instantiate(prefab, source.transform.position + startPosition, 
            source.transform.rotation);
        // Parenting after instantiation makes the effect follow the source as it moves.
        mEffect.transform.parent = source.transform;
		mSettings = mEffect.GetComponent<EffectSettings>();
		mSettings.Target = target;
    }

    public void Tick()
    {
    }

    public void End()
    {
    }

    public bool IsEnded
    {
        get { return mSettings.IsDestroying; }
    }

    public void CreateDebug(GameObject o)
    {
        
    }
}
