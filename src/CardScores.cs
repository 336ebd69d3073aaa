/*
 * Plain data classes that XmlSerializer maps to and from card score XML: a collection of named
 * cards, each scored as a base value plus a list of adjustments.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class Adjustment
{
    public CthulhuRealmsCore.CardLocation Location;
    public int Points;
    public Category Category;
    public string Parameter;
    public string GamePlayer;
}


[System.Serializable]
[XmlRoot("Card")]
public class CardScore
{    
    [XmlAttribute("Name")]
    public string Name;
    [XmlElement(ElementName = "Score", Type = typeof(Score))]
    public Score score;
}


public class CardScoreCollection
{
    /// <summary>
    /// Starts Cards as an empty list, so a document with no Cards element still deserializes to a
    /// usable collection.
    /// </summary>
    public CardScoreCollection()
    {
        Cards = new List<CardScore>();
    }

    [XmlArray]
    [XmlArrayItem(typeof(CardScore))]
    public List<CardScore> Cards { get; set; }
}


[System.Serializable]
public class Score
{
   public int BasicScore;
   [XmlArray]
   [XmlArrayItem(Type = typeof(Adjustment))]
   public List<Adjustment> Adjustments;
}
