/*
 * Connects a card game controller to the Unity scene in both directions. The controller reports
 * card moves, player value changes, turns and game end, and this board turns them into entries in
 * the card system's animation queue. Player actions such as playing, buying, attacking, discarding
 * or ending the turn become moves sent to the controller. Start gathers the child input modes,
 * reads the start arguments from the screen, registers itself as the view, then builds and starts
 * the controller. Card objects are created on first use and cached on each card's ViewObject.
 * Scrollers are looked up by the location names that GetCardLocName builds.
 */
using CthulhuRealmsCore;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.belvaro;
using UnityEngine.UI;

#region anim includes
using Assets.CthulhuRealms.UI.Scripts;
#endregion

public class BattleBoard : MonoBehaviour, IGameView, ITutorialView {
	public IGameController gameController;

	[System.NonSerialized]
	public Dictionary<string,QualeniaInputMode> inputModes = new Dictionary<string,QualeniaInputMode>();

	public QualeniaCardSystem cardSystem;
	
	public GameObject cardPrefab;

	public YesNoDialog yesNoDialog;
	public AudioSource narratorAudioSource;

	public ShowCardListScript showCardsHelper;

	/// <summary>
	/// For each move reason, MoveCard and StartTurn queue only the first matching entry's
	/// animation.
	/// </summary>
	public MoveAnims[] moveAnims;
	public GameObjectActiver activer;

	/// <summary>
	/// Delay used for a move batch when no entry in moveBatchTimings matches the reason; the first
	/// matching entry wins.
	/// </summary>
	public float moveBatchDefaultTime = 0.1f;
	public MoveCardBatchTiming[] moveBatchTimings;

	public PlayerDisplay localPlayerDisplay;
	public PlayerDisplay remotePlayerDisplay;

	public SelectCardInputMode selectCardInputMode;

	public BattleBoardStartMode editorStartMode;

	public TurnTimer timer;
	/// <summary>
	/// Start sets this to "ws" or "async"; for other start types it keeps its serialized value.
	/// StartTurn also checks for "online".
	/// </summary>
	public String gameMode;
	AssetBundle tutorialNarrationsAssetBundle;


	public SyncProgressOnline progressSync;

	public void OnDestroy() {
	}

	/// <summary>
	/// nullInput runs before the one-frame yield, so input is off during the wait; the screen
	/// lookup and game start happen on the next frame.
	/// </summary>
	IEnumerator Start() {
		QualeniaInputMode[] inputModesArr = QualeniaAnimUtils.GetChildren<QualeniaInputMode>(gameObject);
		foreach (QualeniaInputMode i in inputModesArr) {
			inputModes[i.name] = i;
		}
		nullInput();
		yield return null;

		BattleBoardScreen screen = FindObjectOfType<BattleBoardScreen>();
		var start = screen.Args["start"] as StartGameBase;

		// These exact type comparisons skip subclasses, while SetCondition uses "is", which
		// matches them.
		if (start.GetType() == typeof(StartAiGame) && ((StartAiGame)start).enableTimer) timer.mode = "ai";
		if (start.GetType() == typeof(StartWsOnlineGame)) {
			gameMode = "ws";
			timer.mode = "online";
		}
		if (start.GetType() == typeof(StartAsyncGame)) {
			gameMode = "async";
		}
		// The notification handler stays only in ws games.
		if(gameMode != "ws") Destroy(GetComponent<qualenia.notifications.QualeniaNotificationHandler>());

		// The view is set on the start object before it builds the controller. The activer
		// condition is chosen before the controller's own StartGame runs.
		start.gameView = this;
		gameController = start.StartGame();
		SetCondition(start);
		gameController.StartGame();
	}

	/// <summary>
	/// StartCampaignGame is tested first, so a campaign start type that also derives from
	/// StartAiGame still gets "Campaign".
	/// </summary>
	void SetCondition(StartGameBase start) {
		if (start is StartCampaignGame) {
			activer.condition = "Campaign";
		} else if (start is StartAiGame) {
			activer.condition = "AI";
		} else {
			activer.condition = "Common";
		}
		activer.ActivateCondition(activer.condition, true);
	}

	/// <summary>
	/// On first call for a card, instantiates the prefab and stores its CardScript in ViewObject;
	/// later calls return that cached script.
	/// </summary>
	public CardScript GetCardScript(IGameCard gc) {
		if (gc.ViewObject == null) {
			GameObject o = Instantiate(cardPrefab);
			CardScript script = o.GetComponent<CardScript>();
			gc.ViewObject = script;
			script.SetCard(gc);

		}
		return gc.ViewObject as CardScript;
	}

	/// <summary>
	/// Wrapping the delegate in a DelegateAnim makes it run in turn after animations already
	/// queued, not immediately.
	/// </summary>
	void queue(string desc, DelegateAnim.PerformDelegate p) {
		cardSystem.animController.Add(new DelegateAnim(p, desc));
	}

	/// <summary>
	/// Card objects are created right away, but the scroller is filled only when the queued anim
	/// runs, after earlier animations finish.
	/// </summary>
	void ResetScroller(string loc, IEnumerable<IGameCard> cards) {
		List<GameObject> gos = new List<GameObject>();
		foreach (var card in cards) {

			var cs = GetCardScript(card);
			gos.Add(cs.gameObject);
		}
		cardSystem.animController.Add(new DelegateAnim( () => {
			cardSystem.GetScroller(loc).ResetElements(gos.ToArray());
		}, "Reset " + loc + " n="+gos.Count));
	}
	/// <summary>
	/// Rebuilds both player displays and then queues a reset of fourteen scrollers from the given
	/// state.
	/// </summary>
	public void reset(IGameState state) {
		Debug.Log("HARD RESET");

		localPlayerDisplay.Setup(state.LocalPlayer);
		remotePlayerDisplay.Setup(state.RemotePlayer);
		localPlayerDisplay.Refresh(state.LocalPlayer, true);
		remotePlayerDisplay.Refresh(state.RemotePlayer, true);

		ResetScroller("Played", state.Played);

		ResetScroller("Local.Deck", state.LocalPlayer.Deck);
		ResetScroller("Local.Hand", state.LocalPlayer.Hand);
		ResetScroller("Local.Discard", state.LocalPlayer.Discard);
		ResetScroller("Local.Locations", state.LocalPlayer.Locations);

		ResetScroller("Remote.Deck", state.RemotePlayer.Deck);
		ResetScroller("Remote.Hand", state.RemotePlayer.Hand);
		ResetScroller("Remote.Discard", state.RemotePlayer.Discard);
		ResetScroller("Remote.Locations", state.RemotePlayer.Locations);

		ResetScroller("CenterRow", state.Available);
		ResetScroller("Initiates", state.Initiates);
		ResetScroller("Abjured", state.Abjured);
		ResetScroller("Box", state.GeneralDeck);
		ResetScroller("Box.Abjured", state.AbjuredAway);
	
	}

	/// <summary>
	/// Does nothing once the game has ended or when it is not the local player's turn. The timer
	/// call is queued, so it runs after pending animations.
	/// </summary>
	public void standardInput() {
		Debug.Log("standardInput() set");
		if (gameController.State.GameEnded || !gameController.State.LocalPlayer.IsCurrentPlayer) return;
		cardSystem.SetInputMode(inputModes["StandardInputMode"]);
		cardSystem.animController.Add(new DelegateAnim(() => {
			timer.SetActiveAI();
		}));
	}

	/// <summary>
	/// Also zooms out any enlarged card before disabling input.
	/// </summary>
	public void nullInput() {
		Debug.Log("nullInput() set");
		showCardsHelper.ZoomOut();
		cardSystem.SetInputMode(inputModes["NullInputMode"]);
	}
	/// <summary>
	/// Selecting exactly cardsCount cards from the current player's hand is required, since minimum
	/// and maximum are equal. The callback maps the chosen objects back to game cards and sends a
	/// DiscardCardMove.
	/// </summary>
	public void discardInput(int cardsCount) {
		Debug.Log("discardInput() set "+cardsCount);
		var lst = gameController.State.CurrentPlayer.Hand.ToList();
		selectCardInputMode.Ready(cardsCount, cardsCount , lst, "Discard "+ cardsCount + " Cards", null , (x) => {
			List<IGameCard> cards = new List<IGameCard>();
			foreach (GameObject o in x) {
				cards.Add(o.GetComponent<CardScript>().gameCard);
			}
			DiscardCards(cards);
		});
		selectCardInputMode.MoveTop();
		cardSystem.SetInputMode(selectCardInputMode);
	}

	/// <summary>
	/// Only the per-player piles get a "Local." or "Remote." prefix; shared piles ignore the owner.
	/// For example, a remote player's discard gives "Remote.Discard" and an Available card gives
	/// "CenterRow". Any other location throws.
	/// </summary>
	public string GetCardLocName(IGameCard c)
	{
		string pLoc = c.Player == null ? "" : (c.Player == gameController.State.LocalPlayer ? "Local." : "Remote.");
		
		switch( c.Location ){
		case CardLocation.DiscardPile:  // discard pile
			return pLoc + "Discard";
		case CardLocation.PlayerHand:
			return pLoc + "Hand";
		case CardLocation.Played:
			return "Played";
		case CardLocation.Abjured:
			return "Abjured";
		case CardLocation.Deck:
			return pLoc + "Deck";
		case CardLocation.Available:
			return "CenterRow";
		case CardLocation.Locations:
			return pLoc + "Locations";
		case CardLocation.Initiates:
			return "Initiates";
		case CardLocation.AbjuredAway:
			return "Box.Abjured";
		}	
		throw new UnityException("Unhandled "+ c.Location);
	}
	/// <summary>
	/// Reads each card's Location as its destination, so the cards must already be at their new
	/// location when this is called.
	/// </summary>
	public void MoveCard(MoveCardInfo[] moveCardInfos, MoveReason moveReason) {
		if (Debug.isDebugBuild) {
			var desc = moveCardInfos.Select(x => x.Card.Location.ToString());
			Debug.Log("Moving cards "+moveReason+" dests="+String.Join(",", desc.ToArray()));
		}

		// Cards going to Initiates have their objects put into the "Box.Abjured" scroller
		// immediately, outside the queue, before their queued move runs.
		if (moveCardInfos.Any(c => c.Card.Location == CardLocation.Initiates)) {
			List<GameObject> gos = new List<GameObject>();
			foreach(var c in moveCardInfos.Where(c => c.Card.Location == CardLocation.Initiates)) {
				var cs = GetCardScript(c.Card);
				gos.Add(cs.gameObject);
			}
			cardSystem.GetScroller("Box.Abjured").ResetElements(gos.ToArray());
			
		}

		// For example, with the default of 0.1 and a timing entry of 0.3 for this reason, the
		// batch delay becomes 0.3.
		float time = moveBatchDefaultTime;
		foreach (MoveCardBatchTiming t in moveBatchTimings) {
			if (t.reason == moveReason) {
				time = t.timing;
				break;
			}
		}
		
		// The sequence plays the optional reason animation first, then one MoveCardAnim holding
		// every card, all queued as a single unit.
		var queue = new SeqAnim(SeqAnim.Mode.Sequential, 0);
				
		foreach (MoveAnims moveAnim in this.moveAnims .Where( ma => ma.reason == moveReason)) {
			queue.Add(moveAnim.anim.CreateAnim());
			break;
		}


		var mc = new MoveCardAnim();
		mc.delay = time;
		foreach(var moveCardInfo in moveCardInfos) {
			var cs = GetCardScript(moveCardInfo.Card);
			IGameCard gameCard = moveCardInfo.Card;
			// The destination scroller comes from the card's current location name.
			QualeniaBaseScroller s = cardSystem.GetScroller(GetCardLocName(gameCard));
			mc.AddMove(cs.gameObject, s, moveCardInfo.DestinationPosition,cardSystem);
		}
		queue.Add(mc);

		cardSystem.animController.Add(queue);

	}

	public void PlayerVarChanges(PlayerVarChangedEvent evt) {
		FindObjectOfType<CardEventAnimator>().PlayerEvent(evt);

		// Only the display of the affected player is refreshed.
		PlayerDisplay disp = evt.AffectedPlayer.IsLocalPlayer ? localPlayerDisplay : remotePlayerDisplay;
		disp.Refresh(evt, true);
		
	}

	/// <summary>
	/// Shows the end text through the win input mode, deletes the timer only if it is enabled, and
	/// destroys the GameConnector object if present.
	/// </summary>
	public void EndGame(string text) {
		WinInputMode winMode = (inputModes["WinInputMode"] as WinInputMode);
		if (winMode != null) {
			winMode.WinText = text;
		}
		cardSystem.SetInputMode(winMode);

		if (timer.enabled)
			timer.DeleteTimer();

		GameObject gameConnector = GameObject.Find("GameConnector");
		if (gameConnector != null)
			Destroy(gameConnector);
	}

	/// <summary>
	/// A tutorial end returns before the timer deletion below. A null winner means a draw. Campaign
	/// progress syncs only when the local player wins under campaign rules.
	/// </summary>
	public void EndGame(IGamePlayer winningPlayer, EndGameReason reason) {
		if (reason == EndGameReason.TutorialEnd) {
			EndGame("The End!");
			return;
		}
		if (winningPlayer == null) {
			EndGame("The game is a draw!");
		} else if (winningPlayer.IsLocalPlayer) {
			if(gameController.GameRules is CampaignGameRulesBase)
				progressSync.StartSync();
			
			FindObjectOfType<CardEventAnimator>().Win();
			EndGame("You have won!");
		} else {
			FindObjectOfType<CardEventAnimator>().Lose();
			EndGame("You have lost...");
		}

		timer.DeleteTimer();
		
		GameObject gameConnector = GameObject.Find("GameConnector");
		if (gameConnector != null)
			Destroy(gameConnector);
	}



	/// <summary>
	/// An AI current player is handed to BattleBoardAi. Otherwise async games show the remote-wait
	/// mode and other modes disable input.
	/// </summary>
	public void WaitForInput() {
		showCardsHelper.ZoomOut();
		if (gameController.State.CurrentPlayer.AI != null) {
			Debug.Log("WaitForInput() AI Found");
			FindObjectOfType<BattleBoardAi>().WaitForInput();
		} else {
			Debug.Log("WaitForInput() No AI: NullInput");

			if (gameMode == "async") {
				cardSystem.SetInputMode (inputModes ["RemoteWaitForInputMode"]);
			} else {
				cardSystem.SetInputMode(inputModes["NullInputMode"]);
			}
		}
	}

	/// <summary>
	/// In online or ws modes, the local mana and combat values show "-" until new values arrive. If
	/// no StartTurn animation is configured, an empty sequence is queued.
	/// </summary>
	public void StartTurn() {
		if (gameMode == "online" || gameMode == "ws") {
			localPlayerDisplay.manaText.text = "-";
			localPlayerDisplay.combatText.text = "-";
			localPlayerDisplay.UpdateDiscardInformer(gameController.State.LocalPlayer);
			remotePlayerDisplay.UpdateDiscardInformer(gameController.State.RemotePlayer);
		}

		var queue = new SeqAnim(SeqAnim.Mode.Sequential, 0);
		foreach (MoveAnims moveAnim in this.moveAnims.Where( ma => ma.reason == MoveReason.StartTurn)) {
			queue.Add(moveAnim.anim.CreateAnim());
			break;
		}
		cardSystem.animController.Add(queue);
	}

	public float TimerLeft {
		get {
			return timer.extendedTime;
		}
	}

	public void RefreshPlayerDisplay() {
		localPlayerDisplay.Refresh(gameController.State.LocalPlayer, false);
		remotePlayerDisplay.Refresh(gameController.State.RemotePlayer, false);
	}
	/// <summary>
	/// The timer is not started in ws games. Otherwise starting it is queued so it begins after
	/// pending animations.
	/// </summary>
	public void StartTimer(float seconds) {
		if (gameMode != "ws") {
			cardSystem.animController.Add (new DelegateAnim (() => {
				timer.StartTimer (seconds);
			}));
		}
	}
	public void EndTimer() {
		timer.EndTimer();
	}

	public void AddTimer(float secs) {
		timer.AddTime(secs, true);

	}

	/// <summary>
	/// The optional sort orders by Color ascending, then ConjuringCost descending. Two cards of one
	/// color costing 5 and 2 come out as 5 first.
	/// </summary>
	List<IGameCard> GetCards(List<GameObject> gos, bool sort= false) {
		List<IGameCard> gcards = new List<IGameCard>();
		foreach (GameObject o in gos) {
			gcards.Add(o.GetComponent<CardScript>().gameCard);
		}
		if (sort) {
			return gcards.OrderBy(c => c.Card.Color).ThenByDescending(c => c.Card.ConjuringCost).ToList();
		}
		return gcards;
	}

	List<IGameCard> GetGameCards(List<GameObject> gos) {
		List<IGameCard> gcards = new List<IGameCard>();
		foreach (GameObject o in gos) {
			gcards.Add(o.GetComponent<CardScript>().gameCard);
		}
		return gcards;
	}
	
	/// <summary>
	/// Moves the select-card mode to the bottom before showing the pile, as ShowAbjured does;
	/// ShowRemoteDiscard does not.
	/// </summary>
	public void ShowLocalDiscard() {
		Debug.Log("Showing Local.Discard");
		selectCardInputMode.MoveBottom();
		QualeniaBaseScroller s = cardSystem.GetScroller("Local.Discard");
		showCardsHelper.ShowScroller(s);
	}

	public void ShowRemoteDiscard() {
		Debug.Log("Showing Remote.Discard");
		QualeniaBaseScroller s = cardSystem.GetScroller("Remote.Discard");
		showCardsHelper.ShowScroller(s);
	}

	public void ShowAbjured() {
		Debug.Log("Showing Abjured");
		selectCardInputMode.MoveBottom();
		QualeniaBaseScroller s = cardSystem.GetScroller("Abjured");
		showCardsHelper.ShowScroller(s);
	}

	/// <summary>
	/// An empty deck shows nothing, so GetLoc(0) is reached only when an element exists.
	/// </summary>
	public void ShowLocalDeck() {
		QualeniaBaseScroller s = cardSystem.GetScroller("Local.Deck");
		if (s.elements.Count > 0) {
			Debug.Log("Showing Local.Deck n="+s.elements.Count);
			showCardsHelper.ShowCardList(GetCards(s.elements, true), s.GetLoc(0));
		}
	}

	/// <summary>
	/// Pools the remote deck and hand. OrderBy is stable, so the earlier name sort becomes the
	/// tiebreaker for cards of equal color and cost.
	/// </summary>
	public void ShowRemoteDeck() {
		QualeniaBaseScroller s = cardSystem.GetScroller("Remote.Deck");
		List<IGameCard> cards = new List<IGameCard>();
		cards.AddRange (GetCards (s.elements));
		cards.AddRange (GetCards (cardSystem.GetScroller ("Remote.Hand").elements));
		cards = cards.OrderBy (o => o.Card.Name).ToList ();
		if (cards.Count > 0) {
			showCardsHelper.ShowCardList(
				cards.OrderBy(c => c.Card.Color).ThenByDescending(c => c.Card.ConjuringCost).ToList(),
				s.GetLoc(0));
		}
	}


	/// <summary>
	/// Input is disabled first, and each outcome below restores input or the turn moves on.
	/// </summary>
	public void EndTurn() {
		Debug.Log("EndTurn() called");
		nullInput();

		try {
			bool isAbleToAttack;
			var ourWsBattleBoard = FindObjectOfType<WsBattleBoard> ();
			var ourAsyBattleBoard = FindObjectOfType<AsyncBattleBoard> ();

			// Three checks run in turn on the ws board's controller, the async board's controller
			// and this board's own controller. Each one throws when attacks are possible and the
			// local current player still has Attack above zero.
			if (ourWsBattleBoard != null &&
			    ourWsBattleBoard.underlyingGameController != null &&
			    ourWsBattleBoard.underlyingGameController.GameRules != null) {
				if (ourWsBattleBoard.underlyingGameController.GameRules.GetValidAttacks(out isAbleToAttack).Any() || 
					isAbleToAttack) {
					//current player can attack
					if (ourWsBattleBoard.underlyingGameController.GameRules.State.CurrentPlayer.Attack > 0 &&
						ourWsBattleBoard.underlyingGameController.GameRules.State.CurrentPlayer.IsLocalPlayer)
						throw new EndTurnUnspentCombatException ();
				}
			}

			if (ourAsyBattleBoard != null &&
			    ourAsyBattleBoard.underlyingGameController != null &&
			    ourAsyBattleBoard.underlyingGameController.GameRules != null) {
				if (ourAsyBattleBoard.underlyingGameController.GameRules.GetValidAttacks(out isAbleToAttack).Any() || 
					isAbleToAttack) {
					//current player can attack
					if (ourAsyBattleBoard.underlyingGameController.GameRules.State.CurrentPlayer.Attack > 0 &&
						ourAsyBattleBoard.underlyingGameController.GameRules.State.CurrentPlayer.IsLocalPlayer)
						throw new EndTurnUnspentCombatException ();
				}
			}

			if (gameController.GameRules != null) {
				if (gameController.GameRules.GetValidAttacks(out isAbleToAttack).Any() || 
					isAbleToAttack) {
					//current player can attack
					if (gameController.GameRules.State.CurrentPlayer.Attack > 0 &&
						gameController.GameRules.State.CurrentPlayer.IsLocalPlayer)
						throw new EndTurnUnspentCombatException ();
				}
			}



			// ForceEndTurn sends the same move with the flag set to true.
			gameController.ExecuteMove(new EndTurnMove(gameController.State.CurrentPlayer.PlayerId, false));
			localPlayerDisplay.manaText.text = "-";
			localPlayerDisplay.combatText.text = "-";
			localPlayerDisplay.UpdateDiscardInformer(gameController.State.LocalPlayer);
			remotePlayerDisplay.UpdateDiscardInformer(gameController.State.RemotePlayer);
		} catch (EndTurnUnspentCombatException) {

			yesNoDialog.Show(
				"You have unspent sanity loss. Do you want to end your turn?", 
				ForceEndTurn,
				standardInput);
				

		} catch (CthulhuException e) {
			standardInput();
			FindObjectOfType<MsgBoxScript>().Show(e.Message);
		}


	}

	/// <summary>
	/// Skips the unspent-attack checks and has no error handling.
	/// </summary>
	public void ForceEndTurn() {
		Debug.Log("ForceEndTurn() called");
		nullInput();

		gameController.ExecuteMove(new EndTurnMove(gameController.State.CurrentPlayer.PlayerId, true));
		localPlayerDisplay.manaText.text = "-";
		localPlayerDisplay.combatText.text = "-";
		localPlayerDisplay.UpdateDiscardInformer(gameController.State.LocalPlayer);
		remotePlayerDisplay.UpdateDiscardInformer(gameController.State.RemotePlayer);
	}

	/// <summary>
	/// Confirming sends a ConcedeMove for the local player; declining restores standard input.
	/// </summary>
	public void Concede() {
		yesNoDialog.Show("Concede the game?",
		                 delegate() {
			gameController.ExecuteMove(new ConcedeMove(gameController.State.LocalPlayer.PlayerId));
		},
		                 standardInput
		                 );
	}

	/// <summary>
	/// Asks for confirmation only in a ws game whose board has a controller, then concedes and pops
	/// the screen. In every other case it pops the screen at once.
	/// </summary>
	public void Leave() {
		BattleBoardScreen screen = FindObjectOfType<BattleBoardScreen>();
		WsBattleBoard wsBoard = FindObjectOfType<WsBattleBoard>();
		if (wsBoard != null && wsBoard.underlyingGameController != null) {
			yesNoDialog.Show("If you leave game now you will lose this match. Do you really want to leave?", delegate() {
				gameController.ExecuteMove(new ConcedeMove(gameController.State.LocalPlayer.PlayerId));
				screen.navManager.PopScreen();
			},
			                 
			                 null
			                 );
		} else
			screen.navManager.PopScreen();
	}


	/// <summary>
	/// While the ws or async move sender has not finished, this method calls itself again after 1.2
	/// seconds through Invoke. Invoke uses the method name string, so renaming the method breaks
	/// that retry.
	/// </summary>
	public void LeaveBattleboard() {
		BattleBoardScreen screen = FindObjectOfType<BattleBoardScreen>();

		if(gameMode == "ws")
		{
			var ourWsBattleBoard = FindObjectOfType<WsBattleBoard> ();

			if (ourWsBattleBoard != null &&
			    ourWsBattleBoard.HTTPMoveSender != null &&
			    !ourWsBattleBoard.HTTPMoveSender.senderDone) {
				Invoke ("LeaveBattleboard", 1.2f);
				return;
			}

			GameObject gameConnector = GameObject.Find ("GameConnector");

			if (gameConnector != null) {
				var wsBoard = FindObjectOfType<WsBattleBoard>();

				if (wsBoard != null) {
					// Replaces the board with the StartWsGame screen and passes the current wsgame
					// along.
					Hashtable args = new Hashtable ();

					args.Add ("wsgame", wsBoard.wsgame);
					screen.navManager.PopAndPushScreen ("StartWsGame", args, 1);
					return;
				}
			
			}

		}
		if (gameMode == "async")
		{
			var asyncMoveSender = FindObjectOfType<AsyncMoveSender> ();

			if (asyncMoveSender != null &&
			    !asyncMoveSender.senderDone) {
				Invoke ("LeaveBattleboard", 1.2f);
				return;
			}
		}

		screen.navManager.PopScreen ();
	}


	/// <summary>
	/// Each action method turns input off before sending its move.
	/// </summary>
	public void PlayCard(IGameCard card) {
		nullInput();
		gameController.ExecuteMove(new PlayCardMove(gameController.State.CurrentPlayer.PlayerId, card));
	}

	public void ActivateAbility(Dictionary<Ability, IList<IGameCard>> abilityList) {
		nullInput();
		gameController.ExecuteMove(new ActivateAbilityMove(gameController.State.CurrentPlayer.PlayerId, abilityList));
	}
	
	public void PlayAll() {
		var cards = new List<IGameCard>();
		// The hand is copied before the move runs, and only its count is sent.
		cards.AddRange(gameController.State.CurrentPlayer.Hand);
		nullInput();
		gameController.ExecuteMove(new PlayAllMove(gameController.State.CurrentPlayer.PlayerId, cards.Count));
	}
	
	public void DiscardCards(List<IGameCard> cards) {
		nullInput();
		gameController.ExecuteMove(new DiscardCardMove(gameController.State.CurrentPlayer.PlayerId, cards.ToList()));
	}
	
	public void AcquireCard(IGameCard card) {
		nullInput();
		gameController.ExecuteMove(new AcquireCardMove(gameController.State.CurrentPlayer.PlayerId, card));
	}
	
	public void AttackCard(IGameCard card) {
		nullInput();

		gameController.ExecuteMove(new AttackCardMove(gameController.State.CurrentPlayer.PlayerId, card, gameController));
	}

	public void AttackPlayer() {
		nullInput();

		// A null target card means the attack is aimed at the opposing player.
		gameController.ExecuteMove(new AttackCardMove(gameController.State.CurrentPlayer.PlayerId, null, gameController));
	}

	/// <summary>
	/// The message setup runs immediately; the narration is queued. Any playing narration stops,
	/// and a new clip plays only if it loaded.
	/// </summary>
	public void TutorialShowMessage(TutorialActionMessage messageInfo)
	{
		var inputMode = inputModes["TutorialInputMode"] as TutorialInputMode;
		inputMode.Setup(messageInfo);

		cardSystem.animController.Add(new DelegateAnim(() => {
			if (narratorAudioSource.isPlaying) narratorAudioSource.Stop();
			AudioClip clip = BundleManager.Instance.LoadAsset<AudioClip>("tutorial", messageInfo.Narrator);
			if (clip != null)
			{
				narratorAudioSource.clip = clip;
				narratorAudioSource.Play();
			}
		}));

	}

	/// <summary>
	/// A null card zooms out. Otherwise it zooms to the card's existing ViewObject, without
	/// creating one the way GetCardScript would.
	/// </summary>
	public void TutorialZoomCard(IGameCard gc)
	{
		QualeniaLogger.Log("TutorialZoomCard {0}", gc == null ? "Out" : gc.Card.Name);
		var inputMode = inputModes["TutorialInputMode"] as TutorialInputMode;
		if(gc == null)
			inputMode.zoomCam.ZoomOut();
		else
		{
			var script = gc.ViewObject as CardScript;
			inputMode.zoomCam.ZoomTarget(script.gameObject);
		}
	}

	public void TutorialIndicate(Indicator target)
	{
		Debug.Log("Indicate=" + target);
		var indicatorHelper = FindObjectOfType<TutorialIndicators>();
		indicatorHelper.Indicate(target);
	}

	/// <summary>
	/// Disables input and hides all indicators before asking the tutorial controller for the next
	/// step.
	/// </summary>
	public void NextTutorialStep()
	{
		nullInput();
		FindObjectOfType<TutorialIndicators>().HideAll();
		(gameController as ITutorialController).PlayNextStep();
	}

	public void TutorialInput()
	{
		//do nothing
	}
}
