/*
 * Default input mode for a turn. On activation it copies the board's activer condition and caches
 * the attackable cards. It lights the remote player glow when attacks exist, and shows the
 * play-all button while the current player's hand has cards, or the end-turn button when it is
 * empty. EvaluateState adds a suffix to the base label for acquirable center row or initiate
 * cards, played or local location cards with abilities, and attackable remote locations.
 */
using CthulhuRealmsCore;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StandardInputMode : QualeniaInputMode {
    public BattleBoard board;
    public QualeniaBaseScroller localHandScroller;
	public GameObject playAllBtn;
    public GameObject endTurnBtn;
    public GameObject remotePlayerGlow;

    protected List<IGameCard> mAttackables = new List<IGameCard>();

	public void Awake() {
        base.Awake();
		board = FindObjectOfType<BattleBoard>();
	}
	
    public override void Deactivate() {
        base.Deactivate();
        remotePlayerGlow.SetActive(false);
        playAllBtn.SetActive(false);
        endTurnBtn.SetActive(false);
    }

	public override void Activate() {
        // The condition is copied before base.Activate runs.
        activer.condition = board.activer.condition;
        base.Activate();

        bool found;
        mAttackables = board.gameController.GetValidAttacks(out found).ToList();
        remotePlayerGlow.SetActive(found);

        bool noplayables = board.gameController.State.CurrentPlayer.Hand.Count == 0;
        playAllBtn.SetActive(!noplayables);
        endTurnBtn.SetActive(noplayables);
    }

	public override string EvaluateState(GameObject o) {
        string id = base.EvaluateState(o);
        CardScript cs = o.GetComponent<CardScript>();
        if (id == "CenterRow" &&  board.gameController.CanAcquireCard(cs.gameCard)) {
            return id + ".Acquire";
        }
        if (id == "Initiates" && board.gameController.CanAcquireCard(cs.gameCard)) {
            return id + ".Acquire";
        }
        if (id == "Played" || id == "Local.Locations") {
            if (cs.gameCard.AvailableAbilities.Count > 0) {
                // Any ability that is not an abjure gives ".Activatable"; only when every
                // available ability is an abjure does the card read ".Abjurable", for example
                // "Played.Abjurable".
                if (cs.gameCard.AvailableAbilities.Count( x => !x.Abjure) > 0) {
                    return id + ".Activatable";
                }
                return id + ".Abjurable";
            }
        }
        if (id == "Remote.Locations" && mAttackables.Contains(cs.gameCard)) {
            return id + ".Attackable";
        }
        return id;
    }
}
