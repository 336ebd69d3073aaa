/*
 * Loads card definitions by deserializing the "CardsDb/CardsDb" text resource as XML, caches them,
 * and then builds per-card box counts from a second resource of "count|name" lines. Load has to
 * finish setting the card list before LoadBoxCounts runs, because each count line is matched to a
 * card by name. The card accessors call Load lazily on first use. BoxCounts does not do this, so
 * it stays empty until something else has triggered Load.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CthulhuRealmsCore;
using UnityEngine;

public class CardRepository : ICardRepository
{
    private List<CardDef> cards;
    private Dictionary<CardDef, int> boxCounts = new Dictionary<CardDef, int>();
    private const string countsFile = "DefaultCounts";

    public CardRepository()
    {
    }

    public string LoadCards()
    {
        var ta = (TextAsset)Resources.Load("CardsDb/CardsDb", typeof(TextAsset));
        string content;

        using (var reader = new System.IO.StringReader(ta.text))
            content = reader.ReadToEnd();

        // An empty resource yields null instead of an empty string.
        return string.IsNullOrEmpty(content) ? null : content;
    }

    private Dictionary<CardDef, int> LoadBoxCounts()
    {
        var data = new Dictionary<CardDef, int>();
        string boxCountsString = null;
        // If the "DefaultCounts" resource cannot be read, for example when Resources.Load returns
        // null and reading text throws, the built-in CardsDb.BoxCounts string is used instead.
        try
        {
            boxCountsString = GetBoxCountsString();
        }
        catch (System.Exception)
        {
            boxCountsString = CardsDb.BoxCounts;
        }
        using (var reader = new System.IO.StringReader(boxCountsString))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Each line is "count|name". For example, "3|Some Card" maps the one card whose
                // Name equals "Some Card", ignoring case, to 3. Single throws unless exactly one
                // card matches, and Add throws if the same card appears on two lines.
                var fields = line.Trim().Split('|');
                data.Add(cards.Single(c => c.Name.Equals(fields[1], System.StringComparison.OrdinalIgnoreCase)), int.Parse(fields[0]));
            }
        }

        return data;
    }

    private string GetBoxCountsString()
    {
        var ta = (TextAsset)Resources.Load(string.Format("CardsDb/{0}", countsFile), typeof(TextAsset));
        return ta.text;
    }

    public List<CardDef> Load()
    {
        // The list is cached, so the resource and the box counts are read only on the first
        // successful call.
        if (cards != null)
            return cards;
        var serializer = new XmlSerializer(typeof (CardsCollection));

        System.IO.StringReader reader;
        try
        {
            reader = new System.IO.StringReader(LoadCards());
        }
        catch (System.Security.SecurityException)
        {
            // When reading the resource raises a SecurityException, the XML is read from the same
            // relative path on disk instead.
            reader = new System.IO.StringReader(System.IO.File.ReadAllText("CardsDb/CardsDb.xml"));
        }

        object collection = serializer.Deserialize(reader);
        var cardsCollection = (CardsCollection) collection;
        reader.Dispose();
        cards = cardsCollection.Cards;
        // This must come after cards is assigned, because LoadBoxCounts looks up each card in that
        // list.
        boxCounts = LoadBoxCounts();
        return cards;
    }

    public List<CardDef> Common
    {
        get
        {
            if (cards == null)
                Load();
            // Excludes the Follower, Goon and Initiate definitions, which have their own accessors
            // below.
            return cards != null ? cards.Where(c => c.CardName != CardName.Follower
                                                    && c.CardName != CardName.Goon
                                                    && c.CardName != CardName.Initiate).ToList() : new List<CardDef>();
        }
    }


    public CardDef Goon
    {
        get
        {
            if (cards == null)
                Load();
            // Single throws unless the list holds exactly one Goon definition. Follower, Initiate
            // and GetCard follow the same rule.
            return cards != null ? cards.Single(c => c.CardName == CardName.Goon) : null;
        }
    }
    public CardDef Follower
    {
        get
        {
            if (cards == null)
                Load();
            return cards != null ? cards.Single(c => c.CardName == CardName.Follower) : null;
        }
    }
    public CardDef Initiate
    {
        get
        {
            if (cards == null)
                Load();
            return cards != null ? cards.Single(c => c.CardName == CardName.Initiate) : null;
        }
    }

    public CardDef GetCard(CardName name)
    {
        if (cards == null)
            Load();
        return cards != null ? cards.Single(c => c.CardName == name) : null;
    }

    public Dictionary<CardDef, int> BoxCounts
    {
        get { return boxCounts; }
    }
}
