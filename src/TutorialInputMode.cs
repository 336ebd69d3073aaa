/*
 * Drives one tutorial step from a TutorialActionMessage. Setup stores the message and sets the
 * activer condition to the action name. It then configures either the choice dialog or the card
 * selector, or installs this mode itself, and each of the first two advances the tutorial when
 * done. Activate shows the message text and an optional ability icon, then moves the message box
 * to the anchor for the message location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Maps a message location to the RectTransform the message box is placed under.
/// </summary>
[Serializable]
public class TutorialMessageAnchors
{
    public CthulhuRealmsCore.TutorialMessageLocation location;
    public RectTransform transform;
}

public class TutorialInputMode : QualeniaInputMode
{
    public BattleBoard board;
    public TextMeshProUGUI msgText;
    public ZoomCameraHandler zoomCam;
    public GameObject abilityButton;
    public AbilityIconScript icons;
    public AttackCardButton attackButton;
    public SelectCardInputMode selectCardInputMode;
    public SelectChoiceInputMode selectChoiceInputMode;
    public GameObject messageBox;

    public TutorialMessageAnchors[] anchors;

    private CthulhuRealmsCore.TutorialActionMessage mMsg;

    /// <summary>
    /// The card the message targets gets a state made of "action." and the action name; every other
    /// object uses the base evaluation.
    /// </summary>
    public override string EvaluateState(GameObject o)
    {
        if (mMsg != null && mMsg.ActionCard != null)
        {
            var cardScript = o.GetComponent<CardScript>();
            if (cardScript != null && cardScript.gameCard == mMsg.ActionCard)
            {
                return "action." + mMsg.Action;
            }
        }

        return base.EvaluateState(o);
    }

    public override void Activate()
    {
        base.Activate();

        // mMsg is read without a check, so Setup must run before Activate.
        msgText.text = mMsg.Message;

        Debug.Log($"TutorialInput.Activate() card={mMsg.ActionCard} action={mMsg.Action}");

        if (mMsg.ActivateAbility != null)
        {
            icons.CreateIcon(mMsg.ActivateAbility, abilityButton);
        }

        AnchorMessageBox(mMsg.Location);
    }

    public void Setup(CthulhuRealmsCore.TutorialActionMessage messageInfo)
    {
        mMsg = messageInfo;

        activer.condition = mMsg.Action.ToString();

        Debug.Log($"TutorialInput.Setup() card={mMsg.ActionCard} action={mMsg.Action}");

        // This branch needs an ActionCard and a ChoiceAbility in ActivateAbility; the second
        // button is disabled and cancel does nothing, so only making a choice advances the step.
        if (messageInfo.Action == CthulhuRealmsCore.AllowedAction.SelectChoice1)
        {
            selectChoiceInputMode.cardImage.texture = ArtResources.Instance.LoadCardArt(mMsg.ActionCard.Card.Name);
            selectChoiceInputMode.AbChoices = (mMsg.ActivateAbility as CthulhuRealmsCore.ChoiceAbility).Choices.ToArray();
            selectChoiceInputMode.OnChoice = (ability) =>
            {
                board.NextTutorialStep();
            };
            selectChoiceInputMode.OnCancel = () =>
            {

            };
            selectChoiceInputMode.buttons[1].interactable = false;
            selectChoiceInputMode.text.text = mMsg.Message;


            board.cardSystem.SetInputMode(selectChoiceInputMode);
        }
        else if (messageInfo.Action == CthulhuRealmsCore.AllowedAction.SelectCard_Abjure
            || messageInfo.Action == CthulhuRealmsCore.AllowedAction.SelectCard_AcquireAbjured
            || messageInfo.Action == CthulhuRealmsCore.AllowedAction.SelectCard_Discard)
        {
            // The selector is offered only the message's card; its callback zooms out the card
            // list, clears input and advances the tutorial.
            var cards = new List<CthulhuRealmsCore.IGameCard>();
            cards.Add(mMsg.ActionCard);
            selectCardInputMode.Ready(1, 1, cards, mMsg.Message, null,
                (x) =>
                {
                    var newList = new List<CthulhuRealmsCore.IGameCard>();
                    foreach (var obj in x)
                    {
                        newList.Add(obj.GetComponent<CardScript>().gameCard);
                    }

                    FindObjectOfType<ShowCardListScript>().ZoomOut();
                    board.nullInput();
                    board.NextTutorialStep();
                });

            selectCardInputMode.MoveTop();
            zoomCam.ZoomOut();
            board.cardSystem.SetInputMode(selectCardInputMode);
        }
        else
        {
            // Any other action leaves this mode in control, gated by the activer condition set
            // above.
            board.cardSystem.SetInputMode(this);
        }
    }

    /// <summary>
    /// Reparents without keeping world position so the box takes the anchor's layout; an unmatched
    /// location falls back to the first anchor, so at least one anchor must exist.
    /// </summary>
    public void AnchorMessageBox(CthulhuRealmsCore.TutorialMessageLocation loc)
    {
        foreach (var anchor in anchors)
        {
            if (anchor.location == loc)
            {
                messageBox.transform.SetParent(anchor.transform, false);
                return;
            }
        }

        messageBox.transform.SetParent(anchors[0].transform, false);
        return;
    }
}
