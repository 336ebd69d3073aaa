/*
 * A text element that a canvas can rebuild; it exposes its shared material and instance id.
 */
using UnityEngine;
using UnityEngine.UI;


namespace TMPro
{

    public interface ITextElement
    {
        Material sharedMaterial { get; }

        void Rebuild(CanvasUpdate update);
        int GetInstanceID();
    }
}
