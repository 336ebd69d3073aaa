/// <summary>
/// Settings screen for notifications. Each time it is enabled it copies the stored settings into
/// four toggles. The sub-options panel is shown only while the main toggle is on. Apply writes the
/// toggles back and leaves the screen, so leaving any other way keeps the stored values.
/// </summary>
public class NotificationSettingsUI : UiScreen
{
    public UnityEngine.UI.Toggle notifications;
    public UnityEngine.UI.Toggle sound;
    public UnityEngine.UI.Toggle vibration;
    public UnityEngine.UI.Toggle lights;

    public UnityEngine.GameObject notificationsPanel;

    private NotificationSettings notificationSettings;
    
    public void OnEnable()
    {
	    // Skips the load when the component is not yet active and enabled.
	    if (!isActiveAndEnabled)
	    {
		    return;
	    }
	    
        if (notifications == null) return;
        
        // A new settings object on each enable picks up any values changed since the screen was
        // last shown.
        notificationSettings = new NotificationSettings();

        UnityEngine.Debug.Log("notifications = " + notifications);
        UnityEngine.Debug.Log("this.notificationSettings = " + notificationSettings);
        
        if (notifications != null)
        {
            notifications.isOn = notificationSettings.Notifications;
            sound.isOn = notificationSettings.Sound;
            vibration.isOn = notificationSettings.Vibration;
            lights.isOn = notificationSettings.Lights;
        }

        // Runs once here so the panel matches the loaded value before the user touches anything.
        NotificatonsChanged();
    }

    public void NotificatonsChanged()
    {
        notificationsPanel.gameObject.SetActive(notifications.isOn);
    }
    
    public void Apply()
    {
        // notificationSettings is created in OnEnable, so this relies on the screen having been
        // enabled first.
        notificationSettings.Notifications = notifications.isOn;
        notificationSettings.Sound = sound.isOn;
        notificationSettings.Vibration = vibration.isOn;
        notificationSettings.Lights = lights.isOn;
        navManager.PopScreen();
    }
}
