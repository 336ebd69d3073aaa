/*
 * Builds an EffectAnim from its fields; source falls back to the "source" parameter when unset,
 * and target always comes from the "target" parameter.
 */
using UnityEngine;

public class QualeniaEffectAnim : QualeniaAnim
{
    public GameObject prefab;
    public GameObject source;
    public Vector3 startPosition;

    public override IQualeniaAnim CreateAnim()
    {
        return new EffectAnim()
        {
            prefab = prefab,
            source = source == null ? GetObjectParameter("source") : source,
            target = GetObjectParameter("target"),
            startPosition = startPosition
        };
    }
}
