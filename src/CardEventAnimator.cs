/*
 * Turns game events into on-screen feedback. PlayerEvent chooses a prefab from the player variable
 * that changed and the sign of its delta. StartAnim then queues a delegate on the shared animation
 * controller, which later spawns the prefab under a card or avatar and starts its TextAnim.
 * Running text animations are tracked in mAnims, so new ones are staggered behind those still
 * playing and removed when they finish. Named child animations play the attack effects and the
 * events started from the console, while Win, Lose and Bleed add end-of-game and blood effects.
 */
using CthulhuRealmsCore;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardEventAnimator : MonoBehaviour
{
    public GameObject manaPrefab;
    public GameObject combatPrefab;
    public GameObject gainSanityPrefab;
    public GameObject discardPrefab;
    public QualeniaAnimHelper animController;
    public PlayerDisplay localPlayerDisplay;
    public PlayerDisplay remotePlayerDisplay;

    public Canvas textTarget;
    public GameObject textPrefab;
    public QualeniaAnim winAnim;
    public QualeniaAnim loseAnim;
    public float multiDelay = 0.25f;
    public float textDelay = 1.0f;
    public float sequenceDelay = 0.1f;

    private List<TextAnim> mAnims= new List<TextAnim>();
    private Dictionary<string, QualeniaAnim> mAnimLookup;
    public void Awake()
    {
        // Child QualeniaAnim components keyed by string; PlayEvent and the attack branch look
        // names up here, and an unknown name throws KeyNotFoundException.
        mAnimLookup = QualeniaAnimUtils.GetChildrenLookup<QualeniaAnim>(gameObject);
    }

    public void PlayEvent(string eventName)
    {
        mAnimLookup[eventName].PlayAnim();
    }

    void StartAnim(GameObject target, int delta, GameObject prefab, PlayerVarChangedEvent evt = null)
    {
        StartAnim(target, delta.ToString(), prefab, evt);
    }

    void StartAnim(GameObject target, string delta, GameObject prefab, PlayerVarChangedEvent evt)
    {
        StartAnim(target, delta, prefab, multiDelay, evt);
    }

    void StartAnim(GameObject target, string delta, GameObject prefab, float delay, PlayerVarChangedEvent evt)
    {
        // A null target, as when an event has no source card, skips the animation without any
        // message.
        if (target == null)
        {
            return;
        }
        // The prefab is spawned only when the animation controller runs this delegate, not at call
        // time.
        animController.Add(new DelegateAnim(() =>
                            {
                                var go = Instantiate<GameObject>(prefab);
                                go.transform.SetParent(target.transform, false);
                                go.transform.localPosition = Vector3.zero;
                                go.transform.localRotation = Quaternion.identity;
                                go.transform.localScale = Vector3.one;
                                TextAnim anim = go.GetComponent<TextAnim>();
                                if (anim == null)
                                {
                                    Debug.LogWarning("[animController.Add] go.name = " + go.name + " does not have <TextAnim> component");
                                }
                                else
                                {
                                    if (anim.text != null)
                                    {
                                        anim.text.text = delta.ToString();
                                    }
                                    anim.target = target;
                                    // Delay grows with the animations already on this target and
                                    // with all animations in flight. With multiDelay 0.25 and
                                    // sequenceDelay 0.1, a third animation on a card while four
                                    // run overall waits 2*0.25 + 4*0.1 = 0.9 s.
                                    int multiCount = mAnims.Count(x => x.target == target);
                                    anim.delay = multiCount * delay + mAnims.Count * sequenceDelay;
                                    mAnims.Add(anim);
                                    anim.evt = evt;
                                    // For a discard counter change, the discard informer is
                                    // refreshed only when the animation ends.
                                    anim.OnComplete = () =>
                                    {
                                        if (anim.evt != null
                                            && anim.evt.VarChanged == PlayerVariable.DiscardCounter)
                                        {
                                            GetPlayerDisplay(evt.AffectedPlayer).UpdateDiscardInformer(evt.AffectedPlayer);
                                        }
                                        mAnims.Remove(anim);
                                    };
                                    anim.StartAnim();
                                }
                            }));
    }

    public void ShowText(string txt)
    {
        StartAnim(textTarget.gameObject, txt, textPrefab, textDelay, null);
    }

    public PlayerDisplay GetPlayerDisplay(IGamePlayer pl)
    {
        return pl.IsLocalPlayer ? localPlayerDisplay : remotePlayerDisplay;
    }

    public void PlayerEvent(PlayerVarChangedEvent evt)
    {
        GameObject target = null;
        if (evt.SourceCard != null)
        {
            // The source card's view object must be a CardScript; otherwise the as cast gives null
            // and reading gameObject throws.
            var cardScript = evt.SourceCard.ViewObject as CardScript;
            target = cardScript.gameObject;
        }
        Debug.Log("VarChanged = " + evt.VarChanged + " delta=" + evt.Delta + " src=" + evt.SourceCard);
        switch (evt.VarChanged)
        {
            case PlayerVariable.ConjuringPower:
                if (evt.Delta > 0)
                {
                    StartAnim(target, evt.Delta, manaPrefab);
                }
                break;
            case PlayerVariable.Attack:
                if (evt.Delta > 0)
                {
                    // Attack gains are shown negated, so +3 attack spawns the combat prefab with
                    // the text -3.
                    StartAnim(target, -evt.Delta, combatPrefab);
                }
                break;
            case PlayerVariable.Sanity:
                if (evt.Delta > 0)
                {
                    StartAnim(target, evt.Delta, gainSanityPrefab);
                    StartAnim(GetPlayerDisplay(evt.AffectedPlayer).avatar.gameObject, evt.Delta, gainSanityPrefab);
                }
                else if (evt.Delta < 0)
                {
                    var affectedPlayer = evt.AffectedPlayer;
                    // The player opposite the affected one is found by comparing with
                    // CurrentPlayer, and whether that player is local picks the animation. A loss
                    // of 10 or more appends 'Big', so -12 with a local opponent gives
                    // LocalAttackBig and -9 gives LocalAttack.
                    var otherPlayer = (affectedPlayer.State.CurrentPlayer == affectedPlayer) ? affectedPlayer.State.NextPlayer : affectedPlayer.State.CurrentPlayer;

                    var animationName = (otherPlayer.IsLocalPlayer) ? "LocalAttack" : "RemoteAttack";
                    if (evt.Delta <= -10)
                    {
                        animationName = animationName + "Big";
                    }
                    var anim = mAnimLookup[animationName];
                    anim.PlayAnim();
                    StartAnim(GetPlayerDisplay(evt.AffectedPlayer).avatar.gameObject, evt.Delta, combatPrefab);
                }
                break;
            case PlayerVariable.DiscardCounter:
                if (evt.Delta > 0)
                {
                    // A discard gain shows as a negative number on the avatar, and the event is
                    // passed on so the informer refresh waits for OnComplete. A zero or negative
                    // change refreshes the informer at once.
                    StartAnim(GetPlayerDisplay(evt.AffectedPlayer).avatar.gameObject, -evt.Delta, discardPrefab, evt);
                }
                else
                {
                    GetPlayerDisplay(evt.AffectedPlayer).UpdateDiscardInformer(evt.AffectedPlayer);
                }
                break;
        }
    }

    public void Win()
    {
        animController.Add(winAnim.CreateAnim());
    }

    public void Lose()
    {
        animController.Add(loseAnim.CreateAnim());
    }

    public void Bleed(float amount)
    {
        var player = FindObjectOfType<BattleBoard>().gameController.State.LocalPlayer;
        // Extra bleed grows as local sanity falls below 10: sanity 4 adds (10-4)/20 = 0.3 on top
        // of amount, while sanity 10 or more adds nothing.
        var bleedAmount = Math.Max(0, 10 - player.Sanity) / 20.0f;
        BleedBehavior.BloodAmount += bleedAmount + amount;
    }
}
