/*
 * Turns typed or displayed card text into a CardName. It removes whitespace, apostrophes, hyphens
 * and periods, then treats the result as a case-insensitive prefix of the enum names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CthulhuRealmsCore
{
    public static class CardNameHelper
    {
        public static CardName GetName(this string cardName)
        {
            string textName = Regex.Replace(cardName, @"\s+", string.Empty)
                                   .Replace("'", string.Empty)
                                   .Replace("-", string.Empty)
                                   .Replace(".", string.Empty);
            List<string> names = Enum.GetNames(typeof (CardName))
                .Where(n => n.StartsWith(textName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            // Returns None for no match and also for an ambiguous prefix. An exact name that
            // begins another enum name therefore gives None too.
            if (names.Count() > 1 || !names.Any())
            {
                return CardName.None;
            }

            if (Enum.IsDefined(typeof (CardName), names[0]))
            {
                return (CardName) Enum.Parse(typeof (CardName), names[0]);
            }

            return CardName.None;
        }
    }
}
