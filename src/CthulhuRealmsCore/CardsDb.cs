/*
 * Holds the game's built-in content as three embedded text blobs: a tutorial mission script, a
 * list of how many copies of each card there are, and the card definitions with their costs,
 * colours, types and abilities. Each blob is a public static string field, so the text exists
 * without any instance and any code can read or replace it. The blobs refer to one another only by
 * card name strings. For example, the tutorial places "Ghasts" in its center row, and "Ghasts" is
 * a Name attribute in Data with a count of 2 in BoxCounts.
 */
namespace CthulhuRealmsCore
{
    /// <summary>
    /// Every field is a public static, non-readonly string that starts as a verbatim literal
    /// (@"..."). Inside such a literal a doubled quote ("") is one quote character. Line breaks and
    /// leading indentation are kept exactly as typed, so the text's whitespace depends on how this
    /// source file is laid out and which line endings it is saved with.
    /// </summary>
    public class CardsDb
    {
        /// <summary>
        /// The constructor has an empty body and the class declares no instance fields, so every
        /// instance is the same; the data is reached through the static fields alone.
        /// </summary>
        public CardsDb() { }

        /// <summary>
        /// Tutorial mission as an XML document. It declares two MissionPlayer entries: the first
        /// has AiClass "EasyAI", the name "Voice" and an avatar, and the second has no attributes.
        /// The Setup block names cards for three zones: five cards in play, five in the center row
        /// and one card, "Arkham City", in the general deck. Steps run with ids 0 to 13 in unbroken
        /// order, and each holds a Msg plus optional Zoom, Indicate or Acquire elements. Zoom and
        /// Acquire take card names from Setup; "Out" is the one Zoom value that is not a card.
        /// </summary>
        public static string c1m1 = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
			<MissionData>
				<MissionName>Tutorial: Basics</MissionName>
				<Summary></Summary>
				<RulesSummary></RulesSummary>
				<Narration></Narration>
				<Graphic></Graphic>
				<MissionDescription>Y</MissionDescription>
				<Rules>TutorialPart1Rules</Rules>
				<Players>
					<MissionPlayer AiClass=""EasyAI"" Name=""Voice"" Avatar=""Goon"">
					</MissionPlayer>
					<MissionPlayer>
					</MissionPlayer>
				</Players>
				<Tutorial>
					<MissionName>Part One</MissionName>
					<Setup>
					<CardsInPlay>
						<MissionCard Name=""Goon""/>
						<MissionCard Name=""Follower""/>
						<MissionCard Name=""The Yellow Sign""/>
						<MissionCard Name=""M.U. Medical Staff""/>
						<MissionCard Name=""Arkham Sanitarium""/>
					</CardsInPlay>
					<CenterRow>
						<MissionCard Name=""Shadow of Cthulhu""/>
						<MissionCard Name=""Ruins""/>
						<MissionCard Name=""Ghasts""/>
						<MissionCard Name=""Pnakotic Fragment""/>
						<MissionCard Name=""Dean Halsey""/>
					</CenterRow>
					<GeneralDeck>
						<MissionCard Name=""Arkham City""/>
					</GeneralDeck>
					</Setup>
					<Steps>
					<Step id=""0"">
						<Msg Narrator=""testnarr"" Location=""UpperLeft"">Welcome to Cthulhu Realms.  The object of the game is to drive your opponent insane!</Msg>
					</Step>
					<Step id=""1"">
						<Msg>You do this by playing cards from your hand, and activating abilities.</Msg>
					</Step>
					<Step id=""2"">
						<Zoom>Follower</Zoom>
						<Msg>This card generates 1 Conjuring Power.  You use Conjuring Power to acquire cards from the Center Row to improve your deck.</Msg>
					</Step>
					<Step id=""3"">
						<Zoom>Goon</Zoom>
						<Msg>This card generates 1 Sanity Loss.  You use Sanity Loss to destroy Locations, and damage your opponent.</Msg>
					</Step>
					<Step id=""4"">
						<Zoom>Out</Zoom>
						<Indicate>Sanity</Indicate>
						<Msg>The object of the game is to reduce your opponent’s Sanity to zero.</Msg>
					</Step>
					<Step id=""5"">
						<Indicate>CenterRow</Indicate>
						<Msg>Acquiring cards from the Center Row makes your deck stronger.  There are five cards in the Center Row at all times.  When a player acquires a card, it goes to their discard pile, and the top card of the General Deck is placed in the Center Row.</Msg>
						<Acquire>Ghasts</Acquire>
					</Step>
					<Step id=""6"">
						<Indicate>Initiates</Indicate>
						<Msg>Initiates are always available to .  There is no limit to these.  They’re EVERYWHERE!</Msg>
					</Step>
					<Step id=""7"">
						<Indicate>PlayerDeck</Indicate>
						<Msg>When you run out of cards, you reshuffle your discard pile into your deck.  You’ll cycle through your deck several times throughout your game.</Msg>
					</Step>
					<Step id=""8"">
						<Msg>Once you acquire a card from the Center Row, it’s yours, and you don’t have to pay anything to play it.</Msg>
					</Step>
					<Step id=""9"">
						<Msg>At the end of your turn, you discard any cards you haven’t played from your hand, and all Artifacts and Entities you played this turn.  You then draw 5 cards.  If you can’t draw 5 cards, you draw all the cards in your deck, reshuffle your discard pile into your deck, and then draw until you have 5.</Msg>
					</Step>
					<Step id=""10"">
						<Msg>Let’s take a look at some card abilities.</Msg>
					</Step>
					<Step id=""11"">
						<Zoom>The Yellow Sign</Zoom>
						<Indicate>Ability1</Indicate>
						<Msg>This card generates +2 Conjuring Power.</Msg>
					</Step>
					<Step id=""12"">
						<Indicate>Ability2</Indicate>
						<Msg>This card also has a Prerequisite ability.  You can’t use an Ability unless you meet the Prerequisites.  This ability requires you to have another Yellow card in play.  If you meet this requirement, this ability lets you draw a card.</Msg>
					</Step>
					<Step id=""13"">
						<Indicate>Ability2</Indicate>
						<Msg>Prerequisites always appear at the top of the Ability Symbol.  Some abilities have more than one Prerequisite.</Msg>
					</Step>
					</Steps>
				</Tutorial>
			</MissionData>";





        /// <summary>
        /// Copy counts, one "count|name" pair per line, with the count before a pipe. Every line
        /// after the first starts with the tab indentation kept by the verbatim literal, so
        /// splitting on line breaks gives entries with leading whitespace before the count. There
        /// are 37 entries, and their counts add to 66 cards, for example 3 of "The Yellow Sign" and
        /// 1 of "Dean Halsey". The names "Initiate", "Goon" and "Follower", which are defined in
        /// Data, have no line here.
        /// </summary>
        public static string BoxCounts = @"2|Book of Eibon
											2|Book of Iod
											2|Pnakotic Fragment
											2|The King in Yellow
											1|Miskatonic Hospital
											3|The Yellow Sign
											2|Necronomicon
											1|The Unspeakable One
											3|Brain Cylinder
											3|Ghoul
											2|The Deep Ones
											2|Miskatonic Library
											1|Miskatonic University
											1|City of Pnakotus
											1|Nyarlathotep
											1|Dagon
											1|The Younger Whately Brother
											2|Mi-Go
											2|Ghasts
											2|R'lyeh
											1|Shadow of Cthulhu
											2|Hunting Horror
											3|Yithian
											2|Ruins
											1|Wilbur Whateley
											2|Occultist
											3|M.U. Medical Staff
											2|M.U. Medical Student
											1|Dean Halsey
											1|Terrible Old Man
											1|Keziah Mason
											1|Catacomb
											1|High House in the Mist
											2|Kingsport Harbour
											2|Whateley Farm
											3|Arkham City
											2|Arkham Sanitarium";




        /// <summary>
        /// Card definitions as an XML document with one root, CardsCollection/Cards. Artifacts and
        /// entities use a Card element, and locations use a Location element. Every definition has
        /// a Name and a ConjuringCost attribute, plus Color, Type and an Abilities list. Location
        /// elements also carry IsSanctuary and IsNexus written as 0 or 1, and an integer
        /// SanityLevel. Each ability is an element whose tag names its kind, with numeric
        /// attributes such as Power, Draw, Discard or Abjure. An ability may hold a Prerequisites
        /// list, and every entry in that list is required. A ChoiceAbility wraps alternatives in
        /// Choices, and each alternative may carry its own Prerequisites, as in Kingsport Harbour.
        /// Sanity loss is written as a negative GainCombatAbility Power. For example, "Goon" has
        /// Power "-1", which matches the tutorial's message that Goon generates 1 Sanity Loss.
        /// </summary>
        public static string Data = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<CardsCollection>
  <Cards>
    <!--Artifacts-->
    <Card Name=""Pnakotic Fragment"" ConjuringCost=""2"">
      <Color>Yellow</Color>
      <Type>Artifact</Type>
      <Abilities>
        <GainCombatAbility Power=""-3""/>
        <DrawDiscardCardAbility Draw=""1"" Discard=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Yellow""/>
          </Prerequisites>
        </DrawDiscardCardAbility>
      </Abilities>
    </Card>
    <Card Name=""Brain Cylinder"" ConjuringCost=""2"">
      <Color>Yellow</Color>
      <Type>Artifact</Type>
      <Abilities>
        <GainCombatAbility Power=""-2"">
          <Prerequisites>
            <CardTypePrerequisite CardType=""Location""/>
          </Prerequisites>
        </GainCombatAbility>
        <GainConjuringPowerAbility Power=""3""/>
      </Abilities>
    </Card>
    <Card Name=""The King in Yellow"" ConjuringCost=""3"">
      <Color>Yellow</Color>
      <Type>Artifact</Type>
      <Abilities>
        <GainCombatAbility Power=""-5"">
          <Prerequisites>
            <CardTypePrerequisite CardType=""Location""/>
          </Prerequisites>
        </GainCombatAbility>
        <DiscardCardAbility Discard=""1""/>
        <DrawCardAbility Draw=""1"" Abjure=""1""/>
      </Abilities>
    </Card>
    <Card Name=""The Yellow Sign"" ConjuringCost=""3"">
      <Color>Yellow</Color>
      <Type>Artifact</Type>
      <Abilities>
        <GainConjuringPowerAbility Power=""2""/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Yellow""/>
          </Prerequisites>
        </DrawCardAbility>
        <DiscardCardAbility Discard=""1"" Abjure=""1""/>
      </Abilities>
    </Card>
    <Card Name=""Book of Eibon"" ConjuringCost=""4"">
      <Color>Yellow</Color>
      <Type>Artifact</Type>
      <Abilities>
        <GainCombatAbility Power=""-3""/>
        <DrawDiscardCardAbility Draw=""1"" Discard=""1""/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Yellow""/>
            <CardTypePrerequisite CardType=""Location""/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Card>
    <Card Name=""Book of Iod"" ConjuringCost=""7"">
      <Color>Yellow</Color>
      <Type>Artifact</Type>
      <Abilities>
        <GainCombatAbility Power=""-6"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Yellow""/>
          </Prerequisites>
        </GainCombatAbility>
        <DrawDiscardCardAbility Draw=""1"" Discard=""1""/>
        <DrawCardAbility Draw=""1"" Abjure=""1""/>
      </Abilities>
    </Card>
    <Card Name=""Necronomicon"" ConjuringCost=""7"">
      <Color>Yellow</Color>
      <Type>Artifact</Type>
      <Abilities>
        <GainCombatAbility Power=""-4""/>
        <DrawDiscardCardAbility Draw=""2"" Discard=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Yellow""/>
          </Prerequisites>
        </DrawDiscardCardAbility>
      </Abilities>
    </Card>

    <!--Locations-->
    <Location Name=""Miskatonic Library"" ConjuringCost=""4"">
      <Color>Yellow</Color>
      <Type>Location</Type>
      <IsSanctuary>1</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>3</SanityLevel>
      <Abilities>
        <DrawDiscardCardAbility Draw=""2"" Discard=""2""/>
      </Abilities>
    </Location>
    <Location Name=""City of Pnakotus"" ConjuringCost=""6"">
      <Color>Yellow</Color>
      <Type>Location</Type>
      <IsSanctuary>1</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>4</SanityLevel>
      <Abilities>
        <GainCombatAbility Power=""-3""/>
        <GainCombatAbility Power=""-2"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Yellow""/>
          </Prerequisites>
        </GainCombatAbility>
      </Abilities>
    </Location>
    <Location Name=""Ruins"" ConjuringCost=""3"">
      <Color>Green</Color>
      <Type>Location</Type>
      <IsSanctuary>1</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>4</SanityLevel>
      <Abilities>
        <AbjureCardAbility>
          <Prerequisites>
            <DiscardedPrerequisite/>
          </Prerequisites>
        </AbjureCardAbility>
      </Abilities>
    </Location>
    <Location Name=""R'lyeh"" ConjuringCost=""5"">
      <Color>Green</Color>
      <Type>Location</Type>
      <IsSanctuary>1</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>5</SanityLevel>
      <Abilities>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <DiscardedPrerequisite/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Location>
    <Location Name=""Whateley Farm"" ConjuringCost=""5"">
      <Color>Purple</Color>
      <Type>Location</Type>
      <IsSanctuary>1</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>5</SanityLevel>
      <Abilities>
        <GainCombatAbility Power=""-1"">
          <Prerequisites>
            <AbjuredPrerequisite/>
          </Prerequisites>
        </GainCombatAbility>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <AbjuredPrerequisite/>
            <CardColorPrerequisite Color=""Purple""/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Location>
    <Location Name=""Catacomb"" ConjuringCost=""6"">
      <Color>Purple</Color>
      <Type>Location</Type>
      <IsSanctuary>1</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>5</SanityLevel>
      <Abilities>
        <GainConjuringPowerAbility Power=""3""/>
        <DestroyLocationAbility Abjure=""1""/>
      </Abilities>
    </Location>
    <Location Name=""Miskatonic Hospital"" ConjuringCost=""5"">
      <Color>Yellow</Color>
      <Type>Location</Type>
      <IsSanctuary>0</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>5</SanityLevel>
      <Abilities>
        <GainCombatAbility Power=""-5"">
          <Prerequisites>
            <CardTypePrerequisite CardType=""Location""/>
          </Prerequisites>
        </GainCombatAbility>
      </Abilities>
    </Location>
    <Location Name=""Miskatonic University"" ConjuringCost=""8"">
      <Color>Yellow</Color>
      <Type>Location</Type>
      <IsSanctuary>0</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>6</SanityLevel>
      <Abilities>
        <GainCombatAbility Power=""-2"">
          <Prerequisites>
            <CardTypePrerequisite CardType=""Entity""/>
          </Prerequisites>
        </GainCombatAbility>
        <GainCombatAbility Power=""-3"">
          <Prerequisites>
            <CardTypePrerequisite CardType=""Artifact""/>
          </Prerequisites>
        </GainCombatAbility>
        <GainCombatAbility Power=""-3"">
          <Prerequisites>
            <CardTypePrerequisite CardType=""Entity""/>
            <CardTypePrerequisite CardType=""Artifact""/>
          </Prerequisites>
        </GainCombatAbility>
      </Abilities>
    </Location>
    <Location Name=""High House in the Mist"" ConjuringCost=""6"">
      <Color>Purple</Color>
      <Type>Location</Type>
      <IsSanctuary>0</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>4</SanityLevel>
      <Abilities>
        <DiscardCardAbility Discard=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </DiscardCardAbility>
        <AbjureCardAbility>
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
          </Prerequisites>
        </AbjureCardAbility>
      </Abilities>
    </Location>
    <Location Name=""Arkham Sanitarium"" ConjuringCost=""4"">
      <Color>Purple</Color>
      <Type>Location</Type>
      <IsSanctuary>0</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>3</SanityLevel>
      <Abilities>
        <GainCombatAbility Power=""-5"" Abjure=""1""/>
        <ChoiceAbility>
          <Choices>
            <GainConjuringPowerAbility Power=""2""/>
            <GainSanityAbility Power=""2""/>
          </Choices>
        </ChoiceAbility>
      </Abilities>
    </Location>
    <Location Name=""Kingsport Harbour"" ConjuringCost=""4"">
      <Color>Purple</Color>
      <Type>Location</Type>
      <IsSanctuary>0</IsSanctuary>
      <IsNexus>0</IsNexus>
      <SanityLevel>5</SanityLevel>
      <Abilities>
        <ChoiceAbility>
          <Choices>
            <GainConjuringPowerAbility Power=""3"">
              <Prerequisites>
                <AbjuredPrerequisite/>
              </Prerequisites>
            </GainConjuringPowerAbility>
            <GainCombatAbility Power=""5"">
              <Prerequisites>
                <AbjuredPrerequisite/>
              </Prerequisites>
            </GainCombatAbility>
          </Choices>
        </ChoiceAbility>
      </Abilities>
    </Location>
    <Location Name=""Arkham City"" ConjuringCost=""3"">
      <Color>Purple</Color>
      <Type>Location</Type>
      <IsSanctuary>0</IsSanctuary>
      <IsNexus>1</IsNexus>
      <SanityLevel>5</SanityLevel>
      <Abilities>
        <GainCombatAbility Power=""-1""/>
        <GainConjuringPowerAbility Power=""3"" Abjure=""1""/>
      </Abilities>
    </Location>

    <!--Entities-->
    <Card Name=""Shadow of Cthulhu"" ConjuringCost=""8"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <DestroyLocationAbility/>
        <AbjureCardAbility/>
        <DrawCardAbility Draw=""2"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
            <DiscardedPrerequisite/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Card>
    <Card Name=""The Younger Whately Brother"" ConjuringCost=""6"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-5""/>
        <AbjureCardAbility>
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </AbjureCardAbility>
        <AcquireAbjuredCardAbility>
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </AcquireAbjuredCardAbility>
      </Abilities>
    </Card>
    <Card Name=""The Unspeakable One"" ConjuringCost=""8"">
      <Color>Yellow</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-7""/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardTypePrerequisite CardType=""Location""/>
          </Prerequisites>
        </DrawCardAbility>
        <GainCombatAbility Power=""-6"" Abjure=""1""/>
      </Abilities>
    </Card>
    <Card Name=""Ghoul"" ConjuringCost=""2"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-2""/>
        <GainCombatAbility Power=""-1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </GainCombatAbility>
        <AbjureCardAbility/>
      </Abilities>
    </Card>
    <Card Name=""Mi-go"" ConjuringCost=""3"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-4""/>
        <GainCombatAbility Power=""-2"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </GainCombatAbility>
        <GainConjuringPowerAbility Power=""3"" Abjure=""1""/>
      </Abilities>
    </Card>
    <Card Name=""Yithian"" ConjuringCost=""3"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainConjuringPowerAbility Power=""2""/>
        <AbjureCardAbility/>
        <GainCombatAbility Power=""-1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </GainCombatAbility>
      </Abilities>
    </Card>
    <Card Name=""Nyarlathotep"" ConjuringCost=""4"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-4""/>
        <AbjureCardAbility/>
        <AbjureCardAbility>
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
            <DiscardedPrerequisite/>
          </Prerequisites>
        </AbjureCardAbility>
      </Abilities>
    </Card>
    <Card Name=""The Deep Ones"" ConjuringCost=""4"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <ChoiceAbility>
          <Choices>
            <GainConjuringPowerAbility Power=""3""/>
            <GainCombatAbility Power=""-4""/>
          </Choices>
        </ChoiceAbility>
        <AbjureCardAbility>
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </AbjureCardAbility>
      </Abilities>
    </Card>
    <Card Name=""Ghasts"" ConjuringCost=""4"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-5""/>
        <DestroyLocationAbility>
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </DestroyLocationAbility>
      </Abilities>
    </Card>
    <Card Name=""Hunting Horror"" ConjuringCost=""4"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-4""/>
        <AbjureCardAbility/>
        <GainConjuringPowerAbility Power=""2"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
          </Prerequisites>
        </GainConjuringPowerAbility>
      </Abilities>
    </Card>
    <Card Name=""Dagon"" ConjuringCost=""5"">
      <Color>Green</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-3""/>
        <AbjureCardAbility/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Green""/>
            <DiscardedPrerequisite/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Card>
    <Card Name=""M.U. Medical Staff"" ConjuringCost=""5"">
      <Color>Purple</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-2""/>
        <GainSanityAbility Power=""4""/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
            <AbjuredPrerequisite/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Card>
    <Card Name=""Occultist"" ConjuringCost=""2"">
      <Color>Purple</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainConjuringPowerAbility Power=""2""/>
        <GainSanityAbility Power=""2""/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
            <AbjuredPrerequisite/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Card>
    <Card Name=""Wilbur Whateley"" ConjuringCost=""7"">
      <Color>Purple</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-6""/>
        <GainSanityAbility Power=""2"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
          </Prerequisites>
        </GainSanityAbility>
        <GainCombatAbility Power=""-5"" Abjure=""1""/>
      </Abilities>
    </Card>
    <Card Name=""Keziah Mason"" ConjuringCost=""7"">
      <Color>Purple</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-3""/>
        <GainSanityAbility Power=""4""/>
        <AcquireAbjuredCardAbility>
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
          </Prerequisites>
        </AcquireAbjuredCardAbility>
      </Abilities>
    </Card>
    <Card Name=""M.U. Medical Student"" ConjuringCost=""3"">
      <Color>Purple</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainConjuringPowerAbility Power=""2""/>
        <GainSanityAbility Power=""4""/>
        <GainCombatAbility Power=""-2"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
          </Prerequisites>
        </GainCombatAbility>
      </Abilities>
    </Card>
    <Card Name=""Terrible Old Man"" ConjuringCost=""7"">
      <Color>Purple</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainSanityAbility Power=""5""/>
        <GainCombatAbility Power=""-4""/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
            <AbjuredPrerequisite/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Card>
    <Card Name=""Dean Halsey"" ConjuringCost=""8"">
      <Color>Purple</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainSanityAbility Power=""5""/>
        <AcquireAbjuredCardAbility/>
        <DrawCardAbility Draw=""1"">
          <Prerequisites>
            <CardColorPrerequisite Color=""Purple""/>
          </Prerequisites>
        </DrawCardAbility>
      </Abilities>
    </Card>
    <Card Name=""Initiate"" ConjuringCost=""2"">
      <Color>Black</Color>
      <Type>Entity</Type>
      <Abilities>
        <ChoiceAbility>
          <Choices>
            <GainConjuringPowerAbility Power=""2""/>
            <GainCombatAbility Power=""-1""/>
          </Choices>
        </ChoiceAbility>
        <GainCombatAbility Power=""-1"" Abjure=""1""/>
      </Abilities>
    </Card>
    <Card Name=""Goon"" ConjuringCost=""0"">
      <Color>Black</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainCombatAbility Power=""-1""/>
      </Abilities>
    </Card>
    <Card Name=""Follower"" ConjuringCost=""0"">
      <Color>Black</Color>
      <Type>Entity</Type>
      <Abilities>
        <GainConjuringPowerAbility Power=""1""/>
      </Abilities>
    </Card>
  </Cards>
</CardsCollection>";

    }
}
