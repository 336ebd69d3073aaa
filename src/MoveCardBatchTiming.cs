/*
 * Pairs a move reason with a timing value, editable in the inspector.
 */
using System;
using CthulhuRealmsCore;
using UnityEngine;

[Serializable]
public struct MoveCardBatchTiming
{
    public MoveReason reason;
    public float timing;
}
