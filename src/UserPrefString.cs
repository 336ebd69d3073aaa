/// <summary>
/// Gives string preferences the same per-user key: "username|key" lowercased while logged in,
/// otherwise the lowercased key alone.
/// </summary>
public class UserPrefString : PrefString
{
    public UserPrefString(string key, bool secure = false) : base(key, secure)
    {
    }

    public override string Key
    {
        get
        {
            return (LoginInfo.Instance.IsLoggedIn ? $"{LoginInfo.Instance.Username}|{key}" : key).ToLowerInvariant();
        }
    }
}
