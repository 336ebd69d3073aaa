/// <summary>
/// Single shared instance holding a device ID persisted under a preference key, plus an in-memory
/// checked flag.
/// </summary>
public class DeviceInfo
{
    public static DeviceInfo Instance = new DeviceInfo();

    private PrefString deviceID = new PrefString("logininfo.deviceID");

    public bool isDeviceChecked = false;

    public string DeviceID
    {
        get 
        { 
            return deviceID.StringValue; 
        }
        set
        {
            deviceID.StringValue = value;
        }
    }
}
