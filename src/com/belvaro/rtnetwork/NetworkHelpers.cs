/*
 * Turns raw web responses into Exceptional<string> results whose failures carry a NetworkException
 * with a NetworkStatus, so callers can chain steps. GetDecrypted composes the steps: check the
 * HTTP outcome, parse the JSON envelope and take its data, then AES-decrypt that data with the
 * given key. The ParseJson variants wrap Json.NET deserialization and log serialization errors
 * before rethrowing.
 */
using System;
using Newtonsoft.Json;
using qualenia.Functional;
using qualenia;

namespace com.belvaro.rtnetwork
{
    public class NetworkHelpers
    {
        public static Exceptional<string> GetWwwText (WwwRun run)
        {
            if (run.IsGood)
            {
                return new Exceptional<string>(run.Text);
            }
            else
            {
                // Status mapping: 409 → OutOfSync, 408 → RetryRequred, -1 (no connection) →
                // RetryRequred, and any other code (such as 404 or 500) → FatalError. Only the
                // fatal case is saved as a trace on the server.
                NetworkStatus status = NetworkStatus.FatalError;
                UnityEngine.Debug.LogWarning("[GetWwwText] run.ResponseCode = " + run.ResponseCode);
                if (run.ResponseCode == 409)
                {
                    // 409: "Conflict" response: Bad eTag
                    status = NetworkStatus.OutOfSync;
                }
                else if (run.ResponseCode == (int) System.Net.HttpStatusCode.RequestTimeout)
                {
                    status = NetworkStatus.RetryRequred;
                }
                else if (run.ResponseCode == -1)
                {
                    // no internet
                    status = NetworkStatus.RetryRequred;
                }
                if (status == NetworkStatus.FatalError)
                {
                    TelemetrySaver.SaveTraceOnServer("Server answer with error", run.TextOrError, "NetworkHelpers.GetWwwText", true);
                }
                return Exceptional<string>.Raise(new NetworkException(run.TextOrError, status));
            }
        }

        public static Exceptional<string> DecryptAes (string enc, Aes128Key key)
        {
            Exceptional<string> r = AesUtils.DecodeAes128String(enc, key);
            // The decoder's own error is discarded; any decode failure becomes FatalError with a
            // fixed message.
            return r.Match(
                selectOk: (text) => new Exceptional<string>(text),
                selectExn: (ex) => Exceptional<string>.Raise(new NetworkException("Error decoding aes", NetworkStatus.FatalError))
            );
        }

        public static Exceptional<string> GetDecrypted (WwwRun run, Aes128Key key)
        {
            Exceptional<string> r = NetworkHelpers.GetWwwText(run);
            // Each step receives the text produced by the previous one: response body, then the
            // envelope's data, then the decrypted text.
            return r.SelectMany(GetResultMessage).SelectMany((enc) => NetworkHelpers.DecryptAes(enc, key));
        }

        /// <summary>
        /// ParseJson using newtonsoft.json.
        /// </summary>
        ///
        static public Exceptional<T> ParseJson<T> (string txt)
        {
            return Exceptional.From(() =>
            {
                try
                {
                    // Only JsonSerializationException is logged here. Other errors, such as
                    // malformed-JSON reader errors, leave the lambda unlogged.
                    return JsonConvert.DeserializeObject<T>(txt);
                }
                catch (JsonSerializationException ex)
                {
                    UnityEngine.Debug.LogError(String.Format("Error parsing '{0}' | ex = {1}", txt, ex.Message));
                    throw;
                }
            });
        }

        /// <summary>
        /// ParseJson using newtonsoft.json.
        /// </summary>
        ///
        static public Exceptional<T> ParseJson<T> (string txt, JsonSerializerSettings settings)
        {
            return Exceptional.From(() =>
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(txt, settings);
                }
                catch (JsonSerializationException ex)
                {
                    UnityEngine.Debug.LogError(String.Format("Error parsing '{0}' | ex = {1}", txt, ex.Message));
                    throw;
                }
            });
        }

        /// <summary>
        /// Get Result JSON message from server answer.
        /// <para>Fails if server answer with error.</para>
        /// </summary>
        ///
        public static Exceptional<string> GetResultMessage (string text)
        {
            Exceptional<NetworkEncryptedResult> r = ParseJson<NetworkEncryptedResult>(text);
            return r.Bind((e) =>
            {
                // A server "err" result is fatal and carries the server's message. A missing data
                // field yields RetryRequred. Otherwise the raw data string is returned; it is
                // still encrypted when reached through GetDecrypted.
                if (e.result == NetworkEncryptedResultEnum.err)
                {
                    return Exceptional<string>.Raise(new NetworkException(e.message, NetworkStatus.FatalError));
                }
                if (e.data == null)
                {
                    return Exceptional<string>.Raise(new NetworkException("Null data", NetworkStatus.RetryRequred));
                }
                return new Exceptional<string>(e.data);
            });
        }
    }
}
