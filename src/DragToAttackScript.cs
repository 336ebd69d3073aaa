/*
 * Prepares and resolves drag-to-attack. SetupDropzones makes every validly attackable card a drop
 * zone, plus the remote avatar when the controller allows it. HandleDrop turns the chosen zone
 * into an attack.
 */
using CthulhuRealmsCore;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DragToAttackScript : MonoBehaviour
{
    public DragHandler handler;
    public GameObject remoteAvatar;
    public BattleBoard board;

    public void SetupDropzones()
    {
        var zones = new List<GameObject>();
        bool canAttackPlayer;
        var cards = board.gameController.GetValidAttacks(out canAttackPlayer);
        foreach (var card in cards)
        {
            zones.Add((card.ViewObject as CardScript).gameObject);
        }
        if (canAttackPlayer)
        {
            zones.Add(remoteAvatar);
        }
        handler.dropZones = zones.ToArray();
    }
 
    public void HandleDrop()
    {
        var zone = handler.activeDropZone;
        Debug.Log("Attacking " + zone.name);
        if (zone == remoteAvatar)
        {
            // A null card makes the attack target the player rather than a card.
            board.AttackCard(null);
        }
        else
        {
            var gameCard = zone.GetComponent<CardScript>().gameCard;
            board.AttackCard(gameCard);
        }
    }

}
