/*
 * Displays a player's sanity, mana, combat and pending discard count. Each text update is queued
 * as an animation step on the helper, so it lands in order with other queued animations. Mana and
 * combat are shown only for the current player, and passing null leaves the old text. A discard
 * counter of -1 leaves the badge alone, 0 hides it, and a positive value shows it as "-n".
 * UpdateDiscardInformer shows or hides the badge directly instead, with the positive case delayed
 * by 0.1 seconds.
 */
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDisplay : MonoBehaviour {
	public QualeniaAnimHelper helper;
    public Text combatText;
    public Text manaText;
    public Text sanityText;
    public Text playerText;
    public Text playerLvl;
    public Renderer avatar;
    public Canvas discardInfoCanvas;
    public Text discardInfoValue;

    private int newDiscardValue;

    void Refresh(string sanity, string mana, string combat, int discardCounter) {
        helper.Add(new DelegateAnim(delegate() {
            sanityText.text = sanity;
            if (combat != null) {
                combatText.text = combat;
            }
            if (mana != null) {
                manaText.text = mana;
            }
            if (discardCounter > 0) {
                discardInfoCanvas.enabled = true;
                discardInfoValue.text = "-" + discardCounter.ToString();
            } else if (discardCounter == 0) {
                discardInfoCanvas.enabled = false;
                discardInfoValue.text = string.Empty;
            }
        }, "Refresh PlayerVar"));
    }

    string FormatAttack(int attack) {
        // Zero shows as "-" and 3 shows as "-3", so a zero attack never reads "-0".
        return attack == 0 ? "-" : "-" + attack;
    }

    string FormatMana(int mana) {
        return mana == 0 ? "-" : mana.ToString();
    }

    public void Refresh(IGamePlayer p, bool withDiscard = false) {
        // -1 keeps the queued refresh from touching the discard badge when withDiscard is false.
        int discardCounter = -1;
        if (withDiscard) {
            discardCounter = p.DiscardCounter;
        }
        Refresh(p.Sanity.ToString(),
            p.IsCurrentPlayer ? FormatMana(p.ConjuringPower) : null,
            p.IsCurrentPlayer ? FormatAttack(p.Attack) : null, discardCounter);
    }

    public void Refresh(PlayerVarChangedEvent evt, bool withDiscard = false) {
        IGamePlayer p = evt.AffectedPlayer;
        Refresh(p, withDiscard);

        // Once the counter reaches zero, the badge is also hidden right away, outside the
        // animation queue.
        if (p.DiscardCounter == 0) {
            UpdateDiscardInformer(p);
        }
    }

    public void SetAvatar(string s) {
        Texture2D tex = ArtResources.Instance.LoadAvatar(s);
        if (tex != null) {
            avatar.material.mainTexture = tex;
        }
    }

    public void Setup(IGamePlayer p) {
        SetAvatar(p.Avatar);
        playerText.text = p.Name;
	}

    public void UpdateDiscardInformer(IGamePlayer p) {
        if (discardInfoCanvas != null) {
            if (p.DiscardCounter > 0) {
                newDiscardValue = p.DiscardCounter;
                // The value is stored so the delayed call shows the latest count; a zero call
                // arriving before the delay sets it to 0, and the delayed call then shows nothing.
                Invoke("AddValueToDiscardInformer", 0.1f);
            } else {
                newDiscardValue = 0;
                discardInfoCanvas.enabled = false;
            }
        }
    }
	
	private void AddValueToDiscardInformer()
    {
        if (newDiscardValue > 0 && discardInfoCanvas != null)
        {
            discardInfoCanvas.enabled = true;
            discardInfoValue.text = "-" + newDiscardValue.ToString();
        }
    }    
}
