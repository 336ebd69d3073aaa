/*
 * Parses developer commands typed into the console and applies them to the running duel. The first
 * space-separated word picks the command, and each if compares it exactly. Card commands take the
 * rest of the line as a card name and create copies in the current or next player's hand, deck,
 * discard pile or locations. Other commands set player variables, save or load state, or trigger
 * timers, animations and input modes for testing.
 */
using CthulhuRealmsCore;
using System;
using UnityEngine;

public class BattleBoardConsole : ConsoleInput
{
    public BattleBoard board;
    public QualeniaAnimHelper animHelper;

    public void HandleText(string text)
    {
        text = text.Trim();
        if (text.Length == 0)
        {
            return;
        }
        string[] parts = text.Split(' ');
        string cmd = parts[0];

        var gc = board.gameController;
        if (cmd == "c")
        {
            // The card name is cut from the trimmed text after the command word rather than taken
            // from parts, so names with spaces stay whole; for example, 'c Foo Bar' gives 'Foo
            // Bar'.
            var cardName = text.Substring(2).Trim();
            gc.Debug_CreateCardInHand(gc.State.CurrentPlayer, cardName.GetName());
        }
        if (cmd == "co")
        {
            var cardName = text.Substring(2).Trim();
            gc.Debug_CreateCardInHand(gc.State.NextPlayer, cardName.GetName());
        }
        if (cmd == "col")
        {
            var cardName = text.Substring(3).Trim();
            var card = cardName.GetName();
            Debug.Log("Creating location " + card);
            gc.Debug_CreateLocation(gc.State.NextPlayer, card);
        }
        if (cmd == "co2")
        {
            var cardName = text.Substring(3).Trim();
            for (int i = 0; i < 2; ++i)
            {
                gc.Debug_CreateCardInHand(gc.State.NextPlayer, cardName.GetName());
            }
        }
        if (cmd == "c2")
        {
            var cardName = text.Substring(2).Trim();
            for (int i = 0; i < 2; ++i)
            {
                gc.Debug_CreateCardInHand(gc.State.CurrentPlayer, cardName.GetName());
            }
        }
        if (cmd == "c5")
        {
            var cardName = text.Substring(2).Trim();
            for (int i = 0; i < 5; ++i)
            {
                gc.Debug_CreateCardInHand(gc.State.CurrentPlayer, cardName.GetName());
            }
        }
        if (cmd == "cd20")
        {
            var cardName = text.Substring(4).Trim();
            // These commands write straight into a pile rather than the hand, so they need the
            // concrete GameController for Debug_CreateCard and afterwards pass its state to
            // board.reset.
            var gc2 = gc as GameController;
            for (int i = 0; i < 20; ++i)
            {
                gc2.Debug_CreateCard(gc.State.CurrentPlayer, gc.State.CurrentPlayer.Discard, cardName.GetName());
            }
            board.reset(gc2.State);
        }
        if (cmd == "ce20")
        { 
            var cardName = text.Substring(4).Trim();
            var gc2 = gc as GameController;
            for (int i = 0; i < 20; ++i)
            {
                gc2.Debug_CreateCard(gc.State.CurrentPlayer, gc.State.CurrentPlayer.Deck, cardName.GetName());
            }
            board.reset(gc2.State);
        }

        if (cmd == "c20")
        {
            var cardName = text.Substring(3).Trim();
            for (int i = 0; i < 20; ++i)
            {
                gc.Debug_CreateCardInHand(gc.State.CurrentPlayer, cardName.GetName());
            }
        }
        if (cmd == "att")
        {
            // 'att N' needs a second word, and parts[1] must parse as an integer or int.Parse
            // throws.
            gc.State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, int.Parse(parts[1]));
        }
        // 'set <var> <value>' maps att, mana and san to Attack, ConjuringPower and Sanity for the
        // current player. A third word is required; a double space as in 'set att  5' makes
        // parts[2] empty, so nothing is set.
        if (cmd == "set")
        {
            var varname = parts[1];
            if (varname == "att")
            {
                if (!string.IsNullOrEmpty(parts[2]))
                {
                    gc.State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, int.Parse(parts[2]));
                }
            }
            if (varname == "mana")
            {
                if (!string.IsNullOrEmpty(parts[2]))
                {
                    gc.State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, int.Parse(parts[2]));
                }
            }
            if (varname == "san")
            {
                if (!string.IsNullOrEmpty(parts[2]))
                {
                    gc.State.CurrentPlayer.SetPlayerVar(PlayerVariable.Sanity, int.Parse(parts[2]));
                }
            }
        }
        if (cmd == "unset")
        {
            var varname = parts[1];
            if (varname == "san")
            {
                if (!string.IsNullOrEmpty(parts[2]))
                {
                    // 'unset san N' passes the negated value for the next player, so 'unset san 3'
                    // passes -3.
                    gc.State.NextPlayer.SetPlayerVar(PlayerVariable.Sanity, -int.Parse(parts[2]));
                }
            }
        }
        if (cmd == "discard")
        {
            board.discardInput(1);
        }
        if (cmd == "loadstate")
        {
            gc.LoadState();
        }
        if (cmd == "playevent")
        {
            GameObject.FindObjectOfType<CardEventAnimator>().PlayEvent(parts[1]);
        }
        if (cmd == "savestate")
        {
            gc.SaveState();
        }
        if (cmd == "timer")
        {
            GameObject.FindObjectOfType<TurnTimer>().StartTimer(15.0f);
        }
        if (cmd == "add_time")
        {
            GameObject.FindObjectOfType<BattleBoard>().AddTimer(10.0f);
        }
        if (cmd == "reconnect")
        {
            GameObject.FindObjectOfType<WsBattleBoard>().OnDisconnect();
        }
        if (cmd == "test_tut")
        {
            // test_tut zooms the first card in Available, so that list must not be empty, and then
            // shows a fixed tutorial message.
            var card = board.gameController.State.Available[0];
            board.TutorialZoomCard(card);
            board.TutorialShowMessage(new TutorialActionMessage()
            {
                Message = "Hello world!"

            });
        }
        if (cmd == "test_status")
        {
            var status = GameObject.FindObjectOfType<StatusText>();
            status.BracketText("Hello", () => { });
        }
        if (cmd == "test_nullinput")
        {
            board.nullInput();
        }
        if (cmd == "test_remotewait")
        {
            board.cardSystem.SetInputMode(board.inputModes["RemoteWaitForInputMode"]);
        }
    }

    /// <summary>
    /// Lowers the local player's sanity by 1 and then by 10, reporting each drop to the board with
    /// the delta and the already-lowered value. For example, sanity 20 gives events (-1, 19) and
    /// then (-10, 9), with no source card attached.
    /// </summary>
    public void TestPlayerDisplay()
    {
        var gc = board.gameController;
        var pl = gc.State.LocalPlayer;
        pl.Sanity--;
        board.PlayerVarChanges(new PlayerVarChangedEvent(PlayerVariable.Sanity, -1, pl.Sanity, pl, null));
        pl.Sanity -= 10;
        board.PlayerVarChanges(new PlayerVarChangedEvent(PlayerVariable.Sanity, -10, pl.Sanity, pl, null));
    }
}
