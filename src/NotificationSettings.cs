/// <summary>
/// The player's notification choices, kept in the prefs.
/// </summary>
public class NotificationSettings
{
    /// <summary>
    /// Each setting lives under its own "Notifications." key. The properties below read and write
    /// the pref on every access, so nothing is cached in this object and two instances always see
    /// the same values.
    /// </summary>
    private readonly PrefBool notifications = new PrefBool("Notifications.Enabled", false, true);
    private readonly PrefBool sound = new PrefBool("Notifications.Sound", false, true);
    private readonly PrefBool vibration = new PrefBool("Notifications.Vibration", false, true);
    private readonly PrefBool lights = new PrefBool("Notifications.Lights", false, true);

    public bool Notifications
    {
        get { return notifications.Value; }
        set { notifications.Value = value; }
    }

    public bool Sound
    {
        get { return sound.Value; }
        set { sound.Value = value; }
    }

    public bool Vibration
    {
        get { return vibration.Value; }
        set { vibration.Value = value; }
    }

    public bool Lights
    {
        get { return lights.Value; }
        set { lights.Value = value; }
    }
}
