/*
 * An AI player driven by an XML script, loaded from Unity resources by level name and deserialized
 * into AiScript. BeginTurn runs the turn as a sequence of moves: a discard, the script's actions
 * repeated through LoopActions, buying, attacking, then ending the turn. The script's discard, buy
 * and attack evaluators score the candidates. AIStep objects call back into PlayAll, LoopActions
 * and HandleDiscard here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

namespace CthulhuRealmsCore
{
    public class ScriptableAI : AI
    {
        public readonly AiScript script;

        public ScriptableAI(string aiLevel)
        {            
            AiLevel = aiLevel;
            string xml;
            // Only a SecurityException switches to reading the script from a fixed file path; any
            // other load failure propagates.
            try
            {
                xml = LoadScript(aiLevel);
            }
            catch (System.Security.SecurityException)
            {
                xml = File.ReadAllText("C:\\Users\\Landenia\\Source\\Repos\\ChutuluRealms_Full\\Assets\\Resources\\ai\\HardAI.xml");
            }

            XmlSerializer ser = new XmlSerializer(typeof(AiScript));
            using (System.IO.TextReader reader = new System.IO.StringReader(xml))
            {       
                script = ser.Deserialize(reader) as AiScript;
            }                     
        }

        public ScriptableAI(IGameState state, string aiLevel)
        {
            AiLevel = aiLevel;
            string xml;
            try
            {
                xml = LoadScript(aiLevel);
            }
            catch (System.Security.SecurityException)
            {
                xml = File.ReadAllText("C:\\Users\\Landenia\\Source\\Repos\\ChutuluRealms_Full\\Assets\\Resources\\ai\\HardAI.xml");
            }

            XmlSerializer ser = new XmlSerializer(typeof(AiScript));
            using (System.IO.TextReader reader = new System.IO.StringReader(xml))
            {
                script = ser.Deserialize(reader) as AiScript;
            }
            // Unlike the single-argument constructor, this one binds state and takes me and
            // opponent from the current and next player.
            this.state = state;
            me = state.CurrentPlayer;
            opponent = state.NextPlayer;
        }

        public string AiLevel { get; set; }

        private string LoadScript(string aiLevel)
        {
            // Loads Resources/ai/<aiLevel>. A missing asset makes TextAsset null, so the .text
            // access throws.
            var TextAsset = Resources.Load<TextAsset>(string.Format("ai/{0}", aiLevel));
            return TextAsset.text;
        }

        public GameMove HandleDiscard()
        {
            if (me.DiscardCounter <= 0)
                return null;
            // Discards min(DiscardCounter, hand size) cards; a counter of 3 with 2 in hand
            // discards both. The hand is copied first, so the picked list is never Hand itself.
            var count = me.DiscardCounter > me.Hand.Count ? me.Hand.Count : me.DiscardCounter;
            var l = new List<IGameCard>(me.Hand);
            var todiscard = l.SelectHighestScore(x => script.discard.Evaluate(this, x), count);
            return DiscardCards(todiscard);
        }

        public IEnumerable<GameMove> BuyCards()
        {
            while (true)
            {
                // Always buys the top-scored card while any is acquirable. The loop ends only when
                // AcquirableCards comes back empty.
                var acq = AcquirableCards;
                if (acq.Count == 0)
                    break;
                var tobuy = acq.SelectHighestScore(x => script.buy.Evaluate(this, x));
                yield return AcquireCard(tobuy);
            }
        }

        public IEnumerable<GameMove> DoAttacks()
        {
            while (true)
            {
                if (me.Attack <= 0)
                    break;
                // Valid attack targets are boxed to object so the opponent player can join the
                // same candidate list when attackPlayer is true.
                var valids = controller.GetValidAttacks(out bool attackPlayer).Select(x => (object)x).ToList();
                if (attackPlayer)
                    valids.Add(opponent);
                if (valids.Count == 0)
                    break;
                var att = valids.SelectHighestScore(x => script.attack.Evaluate(this, x));
                if (att is IGamePlayer)
                    yield return AttackPlayer();
                else
                    yield return AttackCard(att as IGameCard);
            }
        }

        public IEnumerable<GameMove> LoopActions(List<AIStep> childActions)
        {
            bool continueLoop;
            // Runs the whole child list again after any pass that produced a non-null move, and
            // stops after a pass that produced none. Null markers are never passed on.
            do
            {
                continueLoop = false;
                foreach (var act in childActions)
                {
                    var it = act.Perform(this);
                    foreach (var m in it)
                    {
                        if (m != null)
                        {
                            continueLoop = true;
                            yield return m;
                        }
                    }
                }
            }
            while (continueLoop);
        }

        public override IEnumerator<GameMove> BeginTurn(IGameController controller)
        {
            SetupBeginTurn(controller);
            // This first discard move may be null when nothing is owed; callers receive it as it
            // is.
            yield return HandleDiscard();

            foreach (var a in LoopActions(script.actions))
            {
                yield return a;
            }

            foreach (var m in BuyCards())
                yield return m;

            foreach (var m in DoAttacks())
                yield return m;

            yield return EndTurn();
            yield return null;
        }
    }
}
