/*
 * Binds a toggle to a saved fast-forward preference, with the toggle showing the opposite of the
 * stored value.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextTurnSettings : MonoBehaviour
{
    public Toggle fastForward;

    private PrefBool fastForwardSetting;

    private const string key = ".fastForward";
    
    private void Start()
    {
        fastForwardSetting = new PrefBool(key, false, true);

        // Inverted, so a checked toggle means fast-forward is off.
        fastForward.isOn = !fastForwardSetting.Value;
    }

    public void ValueChanged()
    {
        fastForwardSetting.Value = !fastForward.isOn;
    }

    /// <summary>
    /// Builds a fresh PrefBool on each read, so callers never need an instance of this component.
    /// </summary>
    public static bool FastForward => new PrefBool(key, false, true).Value;

}
