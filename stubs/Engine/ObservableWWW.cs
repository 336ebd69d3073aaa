// Part of the UniRx stand-in (UniRx.ObservableWWW): web requests over the engine's WWW, as observables of the response text.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Fetch(() => new WWW(url, null, headers), progress);
        }

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers, IProgress<float> progress = null)
        {
            return Fetch(() => new WWW(url, postData, headers), progress);
        }

        // The request starts on subscription; the text comes on the main thread once it is done, or its error as an exception.
        private static IObservable<string> Fetch(Func<WWW> request, IProgress<float> progress)
        {
            return Observable.Create<string>(o =>
            {
                var www = request();
                bool cancelled = false;
                StandInLoop.EachFrame(() =>
                {
                    if (cancelled) return true;
                    if (!www.isDone) return false;
                    if (progress != null) progress.Report(1f);
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        o.OnError(new Exception(www.error));
                        return true;
                    }
                    o.OnNext(www.text);
                    o.OnCompleted();
                    return true;
                });
                return Disposable.Create(() =>
                {
                    cancelled = true;
                    www.Dispose();
                });
            });
        }
    }
}
