/*
 * A serializable pair of a game object and its Keep flag.
 */
using System;
using UnityEngine;

[Serializable]
public class PlatformSpecificInst
{
    public GameObject gObject;
    public bool Keep;
}
