/*
 * Forwards the searching flag from informer messages to OnlineInformerManager, and switches the
 * informer connection on or off after each scene load depending on the battleboard scene.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class WsInformerManager : MonoBehaviour
{

    public WsInformerConnect wsInformerConnect;

    public void OnInformerMessage(JObject json)
    {
        // Message must hold a JSON object of boolean values. If the searching key is missing, the
        // lookup below throws.
        Dictionary<string, bool> message = JsonConvert.DeserializeObject<Dictionary<string, bool>>(json["Message"].ToString());
        OnlineInformerManager.UpdateStatus(10, message["searching"]);
    }
    void OnLevelWasLoaded(int level)
    {
        // if battleboard do not run
        if (SceneManager.GetActiveScene().name.ToLower() == "battleboard")
        {
            BattleBoard bb = FindObjectOfType<BattleBoard>();
            if (bb != null && bb.gameMode == "ws")
            {
                // to turn off checking run DontDestroy object.
                wsInformerConnect.SetStatus(false);
                wsInformerConnect.Stop();
            }
            // Even when the game mode is not ws, the informer is stopped on the battleboard unless
            // the settings enable it there.
            if (!OnlineInformerSettings.EnableInBattleboard)
            {
                wsInformerConnect.SetStatus(false);
                wsInformerConnect.Stop();
            }
        }
        else {
            // Any scene other than the battleboard sets the status back to true.
            wsInformerConnect.SetStatus(true);
        }
    }    
}
