/*
 * Which side of a character the caret sits on, left or right, or none.
 */
using UnityEngine;


namespace TMPro
{
    public enum CaretPosition
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
