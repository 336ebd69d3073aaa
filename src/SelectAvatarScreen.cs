/*
 * Lists the profile pictures from a bundled XML resource, marks those unlocked for this account by
 * asking the server, and lets the player pick one. Start builds the list and shows it at once with
 * everything locked, then ListAvatars fetches the unlocked ids and refreshes the list. Picking a
 * locked picture fades in its requirement text; picking an unlocked one sends its id to the server
 * and, in the callback, stores it in the saved profile.
 */
using JetBrains.Annotations;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;

public class AvatarInfo
{
    /// <summary>
    /// Start fills only graphic, Name, id and requirement; missionCompleted, chapter and
    /// allAchievements keep their defaults.
    /// </summary>
    public Texture2D graphic;
    public string Name { get; set; }
    public string missionCompleted;
    public int chapter;
    public bool allAchievements;

    public bool unlocked;
    public string id;
    public string requirement;
}

public class ListAvatarsResponse
{
    public string Result;
    /// <summary>
    /// Holds the ids the server reports as unlocked, compared in lower case.
    /// </summary>
    public List<string> avatars;
}

/// <summary>
/// Select the avatar for use in matchmaking
/// </summary>
public class SelectAvatarScreen : UiScreen
{
    private List<AvatarInfo> avatars;
    public GuiScrollList scrollList;
    public ServerWwwCall setAvatarCall;
    public ServerWwwCall listAvatarsCall;
    public TextMeshProUGUI userMessage;

    /// <summary>
    /// Holds the running message fade so a new tap can stop it before starting another.
    /// </summary>
    private Coroutine mMessageCor;
    
    public void SetArt([CanBeNull] object inf, GameObject o)
    {
        var avatarInfo = inf as AvatarInfo;

        if (avatarInfo != null)
        {
            // The scroll list calls this with each item; a null or non-AvatarInfo item leaves the
            // image unchanged.
            o.GetComponent<RawImage>().texture = avatarInfo.graphic;    
        }
    }

    public void SetLock([CanBeNull] object inf, GameObject o)
    {
        var avatarInfo = inf as AvatarInfo;
        // The lock icon shows only for a real AvatarInfo that is still locked.
        o.SetActive(avatarInfo != null && !avatarInfo.unlocked);
    }

    private IEnumerator ShowUserMessage(string text)
    {
        
        // Starting from clear makes each message fade in: one second in, one second held, one
        // second out.
        userMessage.color = Color.clear;
        userMessage.text = text;
        
        var tweenin = DOTween.To(() => userMessage.color, f => userMessage.color = f, Color.white, 1.0f);
        yield return tweenin.WaitForCompletion();

        yield return new WaitForSeconds(1.0f);

        var tweenout = DOTween.To(() => userMessage.color, f => userMessage.color = f, Color.clear, 1.0f);
        yield return tweenout.WaitForCompletion();
    }

    public void SelectAvatar(GameObject obj)
    {
        var avatar_name = obj.GetComponent<Text>().text;
        Debug.Log("Selected Avatar" + avatar_name);

        // The clicked object's Text must equal some avatar's Name exactly, or First throws.
        var avatar = avatars.First(a => a.Name == avatar_name);
        if (!avatar.unlocked)
        {
            
            if (this.mMessageCor != null)
            {
                // Without this, a second tap during a fade would run two tweens on the same color
                // at once.
                this.StopCoroutine(this.mMessageCor);
            }
            this.mMessageCor = StartCoroutine(this.ShowUserMessage(avatar.requirement));
            
            return;
        }
        Dictionary<string,object> dict = new Dictionary<string, object>();
        dict["avatar"] = avatar.id;

        var www = setAvatarCall.CreateWWW(dict);
        
        WwwJsonScreen.PushScreen(this.navManager, "Set avatar", "Setting avatar", www,
            delegate (WwwJsonScreen screen)
            {
                LoginInfo.Instance.Profile.Avatar = avatar.id;
                LoginInfo.Instance.SaveProfile();

                // After the profile is updated and saved, two screens are popped off the
                // navigation stack.
                this.navManager.PopScreen(2);
                
            });
    }

    public void Start()
    {
        this.avatars = new List<AvatarInfo>();
        // Each AvatarAward under the root's Award element needs Name, Id and Requirement children;
        // Id also selects the loaded image.
        var text = (Resources.Load("online_avatars") as TextAsset).text;
        var doc = XDocument.Parse(text);
        foreach (var elem in doc.Root.Element("Award").Elements("AvatarAward"))
        {
            var award = new AvatarInfo()
            {
                Name = elem.Element("Name").Value,
                id = elem.Element("Id").Value,
                graphic = ArtResources.Instance.LoadAvatar(elem.Element("Id").Value),
                requirement = elem.Element("Requirement").Value
            };
            this.avatars.Add(award);
        }

        // The list is shown before the server reply, so every avatar first appears locked.
        this.scrollList.SetUnderlying(this.avatars.ToArray());

        StartCoroutine(ListAvatars());
    }

    public IEnumerator ListAvatars()
    {
        var www = listAvatarsCall.CreateWWW();
        
        yield return www;

        if (www.error != null)
        {
            // On a request error the error text is shown at full white and no unlock state
            // changes.
            userMessage.text = www.error;
            userMessage.color = Color.white;
        }
        else
        {
            Debug.Log(www.text);
            var json = JsonConvert.DeserializeObject<ListAvatarsResponse>(www.text);
            foreach (var avatar in avatars)
            {
                // Ids are lowercased before lookup, so "Shoggoth" in the XML matches "shoggoth"
                // from the server, not the reverse.
                avatar.unlocked = json.avatars.Contains(avatar.id.ToLowerInvariant());
            }
        }

        // Setting the array again is what makes the scroll list redraw the changed lock states.
        this.scrollList.SetUnderlying(this.avatars.ToArray());
    }

    public void UnlockAll()
    {
        // Changes only the local lock flags; nothing is sent to the server.
        foreach (var avatar in avatars)
        {
            avatar.unlocked = true;
        }
        
        this.scrollList.SetUnderlying(this.avatars.ToArray());

    }
}
