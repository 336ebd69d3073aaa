/*
 * Final tutorial step: flags TutorialGameRules as ended, then calls TriggerInput on any rules
 * object.
 */
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class TutorialActionEnd : TutorialActionBase
    {
        public override void Execute(IGameRules rules)
        {
            if (rules is TutorialGameRules tutorial)
            {
                tutorial.TutorialEnded = true;
            }
            rules.TriggerInput();
        }
    }
}
