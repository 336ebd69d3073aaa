/*
 * Holds what describes one mission: name, image, id, chapter and unlock state.
 */
using UnityEngine;

using UnityEngine.UI;
using CthulhuRealmsCore;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;

public class MissionInfo
{
    public string name;
    public Texture2D graphic;
    /// <summary>
    /// MissionName is a read-only alias that always returns the name field.
    /// </summary>
    public string MissionName => this.name;
    public string id;
    public bool unlocked;
    public int chapter;
}
