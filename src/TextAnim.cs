using CthulhuRealmsCore;
using UnityEngine.UI;

/// <summary>
/// The text that CardEventAnimator spawns over a card or avatar: a CardTextAnimation with the text
/// it shows and the event that started it.
/// </summary>
public class TextAnim : CardTextAnimation
{
    public Text text;
    public PlayerVarChangedEvent evt;
}
