/*
 * Pairs a move reason with the animation to play for it, serializable so it can be edited in the
 * inspector.
 */
using System;
using CthulhuRealmsCore;
using UnityEngine;

[Serializable]
public struct MoveAnims
{
    public MoveReason reason;
    public QualeniaAnim anim;
}
