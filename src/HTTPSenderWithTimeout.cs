/*
 * Waits for a WWW request to finish within a time limit, checking every 0.1 seconds, and stores
 * either the string timeout or the request's own error in the error field.
 */
using System.Collections;
using com.belvaro;
using UnityEngine;

/// <summary>
/// Helper class to send HTTP requests with specified timeout.
/// </summary>
public class HTTPSenderWithTimeout
{
    public float timeout;
    public WWW www;
    /// <summary>
    /// Stays null on success; callers check it after the coroutine ends.
    /// </summary>
    public string error;

    public HTTPSenderWithTimeout(WWW wwwObj, float sendingTimeout = 5.0f)
    {
        www = wwwObj;
        timeout = sendingTimeout;
    }

    public IEnumerator Send()
    {
        // The deadline uses real time: a 5 s timeout started at 100 s gives up after 105 s.
        var endTime = Time.realtimeSinceStartup + timeout;

        while (true)
        {
            if (www.isDone)
                break;

            if (Time.realtimeSinceStartup > endTime)
            {
                error = "timeout";
                yield break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        if (www.error != null)
        {
            QualeniaLogger.Log(www.error);
            error = www.error;
            yield break;
        }
    }
}
