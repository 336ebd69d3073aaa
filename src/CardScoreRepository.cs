/*
 * Card scores are read once, when the repository is built, from the CardsDb/CardScores XML text
 * asset into a dictionary keyed by card name. getScore prices one card against the live game
 * state, and FindHighestCard runs it over a list to pick the best card. The dictionary compares
 * names ignoring case, so two entries differing only in case make ToDictionary throw at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CthulhuRealmsCore;
using UnityEngine;

/// <summary>
/// The AI's worth of each card: a basic score, plus the points of each adjustment for every card of
/// the category it names that lies in the given location of the current player ("Opponent": the next player).
/// </summary>
public class CardScoreRepository
{
    private readonly Dictionary<string, Score> scores;

    public CardScoreRepository()
    {
        var ta = (TextAsset)Resources.Load("CardsDb/CardScores", typeof(TextAsset));
        var serializer = new XmlSerializer(typeof(CardScoreCollection));
        using (var reader = new System.IO.StringReader(ta.text))
        {
            var collection = (CardScoreCollection)serializer.Deserialize(reader);
            scores = collection.Cards.ToDictionary(c => c.Name, c => c.score, System.StringComparer.OrdinalIgnoreCase);
        }
    }

    public int getScore(string name, IGameState state)
    {
        Score score;
        // A card with no entry is worth 0 in every state, with no adjustments applied.
        if (!scores.TryGetValue(name, out score))
            return 0;

        var total = score.BasicScore;
        if (score.Adjustments == null)
            return total;
        foreach (var adjustment in score.Adjustments)
        {
            // Any GamePlayer other than "Opponent", including null, counts the current player's
            // cards. Example: BasicScore 3 and one adjustment of 2 points whose category matches 4
            // cards in the chosen location gives 3 + 2 × 4 = 11.
            var player = adjustment.GamePlayer == "Opponent" ? state.NextPlayer : state.CurrentPlayer;
            total += adjustment.Points * GetCards(player, state, adjustment.Location).Count(c => Matches(c, adjustment));
        }
        return total;
    }

    public IGameCard FindHighestCard(List<IGameCard> cards, IGameController controller)
    {
        IGameCard best = null;
        // The first card is always taken, even with a negative score, and later cards replace it
        // only on a strictly higher score, so ties keep the earliest card. An empty list returns
        // null.
        var bestScore = 0;
        foreach (var card in cards)
        {
            var score = getScore(card.Card.Name, controller.State);
            if (best == null || score > bestScore)
            {
                best = card;
                bestScore = score;
            }
        }
        return best;
    }

    private static IEnumerable<IGameCard> GetCards(IGamePlayer player, IGameState state, CardLocation location)
    {
        switch (location)
        {
            case CardLocation.Deck:
                return player.Deck;
            case CardLocation.DiscardPile:
                return player.Discard;
            case CardLocation.PlayerHand:
                return player.Hand;
            case CardLocation.Locations:
                return player.Locations;
            case CardLocation.Played:
                return state.Played;
            default:
                // Any other location counts the player's deck, hand, discard and locations
                // together, but never the shared played cards.
                return player.Deck.Concat(player.Hand).Concat(player.Discard).Concat(player.Locations);
        }
    }

    private static bool Matches(IGameCard card, Adjustment adjustment)
    {
        switch (adjustment.Category)
        {
            case Category.Color:
                return card.Card.Color.ToString() == adjustment.Parameter;
            case Category.Type:
                return card.Card.Type.ToString() == adjustment.Parameter;
            case Category.Ability:
                // An ability matches when the simple name of its runtime type equals the
                // parameter.
                return card.AllAbilities.Any(a => a.GetType().Name == adjustment.Parameter);
            case Category.PrerquisiteColor:
                return card.AllAbilities.Any(a => a.Prerequisites.OfType<CardColorPrerequisite>().Any(p => p.Color.ToString() == adjustment.Parameter));
            default:
                // Any other category compares the card name exactly, case included, unlike the
                // case-blind score lookup.
                return card.Card.Name == adjustment.Parameter;
        }
    }
}
