/*
 * Extends input assignment so the target card also gets a glow prefab, or loses its glow when none
 * is set, and a renderer tint from cardColor.
 */
using UnityEngine;
using CthulhuRealmsCore;

public class CrInputAssignment : QualeniaInputAssignment
{
    public GameObject glow;
    public Color cardColor = Color.white;

    public override void Assign()
    {
        base.Assign();
        var card = target.GetComponent<CardScript>();
        if (glow == null)
        {
            card.GlowOff();
        }
        else
        {
            card.GlowOn(glow);
        }
        var renderer = target.GetComponent<Renderer>();
        renderer.material.color = cardColor;
    }
}
