/*
 * Starts a tutorial by index: pushes the battleboard screen with a tutorial start message under
 * "start", using fixed player info.
 */
using System.Collections;
using CthulhuRealmsCore;
using UnityEngine;

public class HowToPlayUI : UiScreen
{
    public HowToPlayUI()
    {
    }

    public void StartTutorial(int i)
    {

        var startMessage = new StartTutorialGame(i)
        {
            playerInfo = new GamePlayerInfo("Player", "Follower", 50)
        };
        navManager.PushScreen("battleboard", new Hashtable()
                    {
                        {"start", startMessage}
                    });
    }
}
