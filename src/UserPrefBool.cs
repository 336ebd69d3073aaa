/// <summary>
/// Stores a boolean preference under a lowercased key, prefixed with the logged-in username, or the
/// bare key when logged out.
/// </summary>
public class UserPrefBool : PrefBool
{
    public UserPrefBool(string key, bool secure = false) : base(key, secure)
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
