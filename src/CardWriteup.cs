/*
 * Builds the rules text shown for a card. SetTarget reads the card definition from a CardScript.
 * SetWriteup then lists the name, cost, colour and type, any location details, and each ability,
 * separated by blank lines.
 */
using TMPro;
using System.Text;
using UnityEngine;
using CthulhuRealmsCore;

public class CardWriteup : MonoBehaviour
{
    public TextMeshProUGUI writeup;
    public void SetTarget(GameObject o)
    {
        var card = o.GetComponent<CardScript>();
        SetWriteup(card.gameCard.Card);
    }


    /// <summary>
    /// Recursive: an Abjure ability gets a prefix, and prerequisites follow as ' if' clauses joined
    /// by ' and'. One ability with two prerequisites gives 'text if', 'first and', 'second' on
    /// three lines.
    /// </summary>
    private string GetAbilityWriteup(Ability ab)
    {
        var builder = new StringBuilder();
        if (ab.Abjure)
        {
            builder.Append("Abjure: ");
        }
        if (ab is ChoiceAbility)
        {
            var choice = ab as ChoiceAbility;
            // Only Choices[0] and Choices[1] are read, joined by 'or', so the choice needs at
            // least two entries.
            builder.AppendLine(GetAbilityWriteup(choice.Choices[0]));
            builder.AppendLine("or");
            builder.AppendLine(GetAbilityWriteup(choice.Choices[1]));
        }
        else
        {
            builder.Append(ab.GetShortDescription());
        }
        if (ab.Prerequisites.Count > 0)
        {
            builder.AppendLine(" if");
            for (var i = 0; i < ab.Prerequisites.Count; ++i)
            {
                builder.Append(ab.Prerequisites[i].GetDescription());
                if (i != ab.Prerequisites.Count - 1)
                {
                    builder.AppendLine(" and");
                }
            }
        }
        return builder.ToString();
    }

    public void SetWriteup(CardDef def)
    {
        var builder = new StringBuilder();
        builder.AppendLine(def.Name);
        builder.AppendLine("Cost: " + def.ConjuringCost);
        builder.AppendLine("");
        builder.AppendLine(def.Color + " " + def.Type);
        if (def is Location)
        {
            var loc = def as Location;
            builder.AppendLine("Sanity: " + loc.SanityLevel);
            if (loc.IsNexus)
            {
                builder.AppendLine("Nexus: Blocks other locations from attack");
            }
            if (loc.IsSanctuary)
            {
                builder.AppendLine("Sanctuary: Blocks player from attack");
            }
        }
        builder.AppendLine();
        for (int i = 0; i < def.Abilities.Count; ++i)
        {
            var ab = def.Abilities[i];
            builder.AppendLine(GetAbilityWriteup(ab));
            if (i != def.Abilities.Count - 1)
            {
                builder.AppendLine("");
            }

        }
        
        writeup.text = builder.ToString();
    }
}
