/*
 * Tween target: applies a progress percentage, gives its duration and time-scale setting, and
 * checks that its target is valid.
 */
using UnityEngine;


namespace TMPro
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }

        bool ValidTarget();
    }
}
