// Stand-in for Steamworks.NET (Steamworks) and its SteamManager: the Steam client is not running here, so nothing initialises and no callback is ever dispatched.
using System;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3 }

    public struct HAuthTicket
    {
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct GetAuthSessionTicketResponse_t
    {
        public EResult m_eResult;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func) { this.func = func; }

        // Registers for a Steam callback; without a running client none arrives.
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
    }

    // Every call needs the running client, as Steamworks.NET checks first.
    internal static class SteamClient
    {
        internal static Exception NotInitialized() { return new InvalidOperationException("Steamworks is not initialized."); }
    }

    public static class SteamUser
    {
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket) { throw SteamClient.NotInitialized(); }

        public static CSteamID GetSteamID() { throw SteamClient.NotInitialized(); }
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) { throw SteamClient.NotInitialized(); }
    }
}

public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get { return false; } }
}
