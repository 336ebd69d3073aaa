/*
 * Profile screen that shows the user's avatar and name, plus stats for asynchronous and real-time
 * play when the profile has them. It also opens the password change screen and logs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileScreen : UiScreen
{
    public TMPro.TextMeshProUGUI statictics;
    public Image avatar;

    private string FormatPlayerStats(PlayerStats stats)
    {
        // For example level 3 at 40 of 100 points, 10 games and 4 wins shows "Level 3    40/100"
        // and "Played: 10   Won: 4"; P0 multiplies by 100 and rounds, so a rate of 0.4 shows as 40
        // percent.
        return string.Format(
            "Level <size=+10>{0}</size>    {1}/{2}\nPlayed: {3}   Won: {4}   Win Rate: {5:P0}",
            stats.Level.Level,
            stats.Level.LevelPart,
            stats.Level.LevelTotal,
            stats.totalGames,
            stats.wins,
            stats.WinsPercent());
    }

    private void Start()
    {
        var texture = ArtResources.Instance.LoadAvatar(LoginInfo.Instance.Profile.Avatar);
        if (texture != null)
        {
            // The sprite covers the whole texture with its pivot at the centre; without a texture
            // the avatar image keeps its default sprite.
            avatar.sprite = Sprite.Create(
                texture, 
                new Rect(0.0f, 0.0f, texture.width, texture.height), 
                new Vector2(0.5f, 0.5f));
        }
        

        string stats = string.Format("<size=+18>{0}</size>", LoginInfo.Instance.Username);
        // Each stats block is added only when that stats object exists, so a new player may see
        // just the name.
        if (LoginInfo.Instance.Profile.AsyncStats != null)
        {
            stats += string.Format("\n\nAsync\n{0}", FormatPlayerStats(LoginInfo.Instance.Profile.AsyncStats));
        }
        
        if (LoginInfo.Instance.Profile.RealtimeStats != null)
        {
            stats += string.Format("\n\nRealtime\n{0}", FormatPlayerStats(LoginInfo.Instance.Profile.RealtimeStats));
        }

        statictics.text = stats;
    }

    public void ChangePassword()
    {
        navManager.PushScreen("ChangePassword");
    }

    public void Logout()
    {
        // Records the logout before closing two screens at once.
        LoginInfo.Instance.RecordLogout();
        navManager.PopScreen(2);
    }
}
