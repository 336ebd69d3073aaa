/*
 * Small contracts for networked play and support services. Polling and sending return IEnumerator,
 * so both can run as Unity coroutines, while a receiver reports a NetworkStatus and returns an
 * array of NetworkResponse. An outgoing message carries a sequence number and a callback that
 * takes the message itself, and a message is tagged unknown, normal or timerOnly. The file also
 * declares the shape of a log-entry callback, a telemetry sink, an input mode whose enter,
 * activate, deactivate and exit steps each return an IQualeniaAnim, and a sprite import format
 * choice.
 */
using System.Collections;
using UnityEngine.Networking;

namespace com.belvaro
{
    public delegate void LogEntryAddedEventHandler(string msg, string stack, UnityEngine.LogType logType);
}
namespace com.belvaro.rtnetwork
{
    public interface IPoller
    {
        IEnumerator Poll(PollRequest request);
    }
}
namespace com.belvaro.rtnetwork
{
    public interface ISender
    {
        IEnumerator Send(SendRequest request);
    }
}
namespace com.belvaro.rtnetwork
{
    public interface IReceiver
    {
        NetworkStatus Status { get; }
        NetworkResponse[] Receive();
    }
}
namespace com.belvaro.rtnetwork
{
    public interface ISendNetworkMessage
    {
        int MessageSequenceNum { get; set; }
        System.Action<ISendNetworkMessage> OnSentAction { get; set; }
    }
}
namespace com.belvaro.rtnetwork
{
    public interface INetworkMessage
    {
        NetworkMessageType NetworkMessageType { get; set; }

    }
}
namespace com.belvaro.rtnetwork
{
    public enum NetworkMessageType
    {
        unknown,
        normal,
        timerOnly
    }

}
namespace com.belvaro.rtnetwork
{
    public enum NetworkStatus
    {
        InProgress,
        Done,
        RetryRequred,
        OutOfSync,
        FatalError
    }
}
namespace com.belvaro.rtnetwork
{
    public enum NetworkEncryptedResultEnum
    {
        ok, err
    }

}
namespace com.belvaro
{
    public interface ITelemetry
    {
        void SetProp(string key, string v);
        void Submit(string eventname, params object[] parms);
    }
}
namespace qualenia.cardsystem
{
    public interface IQualeniaInputMode
    {
        string Name { get; }
        IQualeniaAnim OnEnter();
        IQualeniaAnim Activate();
        IQualeniaAnim Deactivate();
        IQualeniaAnim OnExit();
    }
}
namespace TMPro.SpriteAssetUtilities
{

    public enum SpriteAssetImportFormats
    {
        None,
        TexturePacker
    }
}
