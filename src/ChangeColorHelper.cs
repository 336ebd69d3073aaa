/*
 * Tweens the colour of a light, a mesh material or a TextMeshPro text with DOTween. When fading
 * back is wanted, Execute records the current colour and then fades to finalColor over duration.
 * ExecuteFadeOut later tweens back to that recorded colour. Reading and writing dispatch on
 * targetType, so the chosen type must match a component on the target.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

/// <summary>
/// Assigns a gameobject to the target and changes its color.
/// </summary>
public class ChangeColorHelper : MonoBehaviour
{
    public GameObject target;

    /// <summary>
    /// The final color that the object should change to.
    /// </summary>
    public Color finalColor;

    public ChangeColorHelperTargetType targetType;

    /// <summary>
    /// If the target type is material, this specifies which material to change.
    /// </summary>
    public int materialIndex;

    /// <summary>
    /// The original color of the object.  This is used for fading back out.
    /// </summary>
    public Color originalColor = Color.clear;

    /// <summary>
    /// The duration of the color change.
    /// </summary>
    public float duration = 0.5f;

    /// <summary>
    /// The name of the color property
    /// </summary>
    public string colorProperty = "_Color";

    public bool fadeOutToOriginalColor = true;

    public void SetTarget(GameObject t)
    {
        target = t;
    }

    public void SetColor(Color c)
    {
        finalColor = c;
    }

    public void SetObjectColor(GameObject t, Color c)
    {
        switch (targetType)
        {
            case ChangeColorHelperTargetType.Light:
                var light = t.GetComponent<Light>();
                light.color = c;
                break;
            case ChangeColorHelperTargetType.Material:
                var renderer = t.GetComponent<MeshRenderer>();
                // Renderer.materials returns instanced copies, and materialIndex must lie within
                // that array.
                var material = renderer.materials[materialIndex];
                material.SetColor(colorProperty, c);
                break;
            case ChangeColorHelperTargetType.TextMeshPro:
                var textmesh = t.GetComponent<TMPro.TextMeshPro>();
                textmesh.color = c;
                break;
        }
    }
    public Color GetObjectColor(GameObject t)
    {
        switch (targetType)
        {
            case ChangeColorHelperTargetType.Light:
                var light = t.GetComponent<Light>();
                return light.color;
            case ChangeColorHelperTargetType.Material:
                var renderer = t.GetComponent<MeshRenderer>();
                var material = renderer.materials[materialIndex];
                return material.GetColor(colorProperty);
            case ChangeColorHelperTargetType.TextMeshPro:
                var textmesh = t.GetComponent<TMPro.TextMeshPro>();
                return textmesh.color;
            default:
                // An unmatched type reads as Color.clear, which is also the default originalColor.
                return Color.clear;
        }
    }

    public Color targetColor
    {
        get
        {
            return GetObjectColor(target);
        }
        set
        {
            SetObjectColor(target, value);
        }
    }

    public void FadeToColor(Color c)
    {
        // The target is copied to a local so that a later SetTarget or Execute(tgt) cannot
        // redirect a tween that is already running.
        var saveTarget = target;
        DOTween.To(() => GetObjectColor(saveTarget), x => SetObjectColor(saveTarget, x), c, duration);
    }

    public void Execute()
    {
        if (fadeOutToOriginalColor)
        {
            // This must run before the fade starts, because it captures the colour the fade-out
            // returns to. With fadeOutToOriginalColor off, the earlier stored value is kept.
            originalColor = targetColor;
        }
        FadeToColor(finalColor);
    }

    public void Execute(GameObject tgt)
    {
        target = tgt;
        Execute();
    }

    public void ExecuteFadeOut()
    {
        FadeToColor(originalColor);
    }

    public void ExecuteFadeOut(GameObject tgt)
    {
        target = tgt;
        // Only the target changes; originalColor is still the value recorded by the last Execute,
        // not one read from this object.
        FadeToColor(originalColor);
    }
}
