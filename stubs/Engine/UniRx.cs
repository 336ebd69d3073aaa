// Stand-in for the UniRx package (UniRx): observables and the operators the code calls; values pass on synchronously, and time-based operators run on the main thread by game time, as the package's main-thread scheduler does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public interface IObserver<T>
    {
        void OnCompleted();
        void OnError(Exception error);
        void OnNext(T value);
    }

    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public class EventPattern<TEventArgs>
    {
        public EventPattern(object sender, TEventArgs e) { Sender = sender; EventArgs = e; }
        public object Sender { get; private set; }
        public TEventArgs EventArgs { get; private set; }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = new AnonymousDisposable(null);

        public static IDisposable Create(Action disposeAction) { return new AnonymousDisposable(disposeAction); }

        private class AnonymousDisposable : IDisposable
        {
            private Action dispose;
            public AnonymousDisposable(Action dispose) { this.dispose = dispose; }
            public void Dispose()
            {
                var d = dispose;
                dispose = null;
                if (d != null) d();
            }
        }
    }

    // Disposes what it holds together; what is added after disposal is disposed at once.
    public sealed class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> items = new List<IDisposable>();
        private bool disposed;


        public void Add(IDisposable item)
        {
            lock (items)
            {
                if (!disposed)
                {
                    items.Add(item);
                    return;
                }
            }
            item.Dispose();
        }

        public void Dispose()
        {
            IDisposable[] all;
            lock (items)
            {
                if (disposed) return;
                disposed = true;
                all = items.ToArray();
                items.Clear();
            }
            foreach (var d in all) d.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    internal class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;
        private bool stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) { if (!stopped) onNext(value); }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            onError(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            onCompleted();
        }
    }

    internal class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        /// <summary>
        /// Gives the observer to subscribe unwrapped; UniRx's Create wraps it, so after OnError or
        /// OnCompleted it ignores further calls and disposes the returned subscription.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer) ?? Disposable.Empty; }
    }

    public static class Observable
    {
        private static readonly Action<Exception> Throw = e => { throw e; };

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(subscribe);
        }

        private static IObserver<T> Observer<T>(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return new AnonymousObserver<T>(onNext, onError, onCompleted);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(Observer(onNext, Throw, () => { }));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(Observer(onNext, onError, () => { }));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(o => source.Subscribe(Observer<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted)));
        }

        // Each value opens an inner sequence whose values all pass on; done when the source and every inner one are.
        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector)
        {
            return Create<TResult>(o =>
            {
                var gate = new object();
                var d = new CompositeDisposable();
                int open = 1;
                Action done = () => { lock (gate) { if (--open == 0) o.OnCompleted(); } };
                source.Subscribe(Observer<T>(x =>
                {
                    lock (gate) open++;
                    selector(x).Subscribe(Observer<TResult>(o.OnNext, o.OnError, done)).AddTo(d);
                }, o.OnError, done)).AddTo(d);
                return d;
            });
        }

        // One subscription to the source, shared by all observers while any remain.
        public static IObservable<T> Share<T>(this IObservable<T> source)
        {
            var observers = new List<IObserver<T>>();
            IDisposable connection = null;
            Func<IObserver<T>[]> all = () => { lock (observers) return observers.ToArray(); };
            return Create<T>(o =>
            {
                bool first;
                lock (observers)
                {
                    observers.Add(o);
                    first = observers.Count == 1;
                }
                if (first)
                {
                    connection = source.Subscribe(Observer<T>(
                        x => { foreach (var ob in all()) ob.OnNext(x); },
                        e => { foreach (var ob in all()) ob.OnError(e); },
                        () => { foreach (var ob in all()) ob.OnCompleted(); }));
                }
                return Disposable.Create(() =>
                {
                    IDisposable c = null;
                    lock (observers)
                    {
                        observers.Remove(o);
                        if (observers.Count == 0)
                        {
                            c = connection;
                            connection = null;
                        }
                    }
                    if (c != null) c.Dispose();
                });
            });
        }

        // Passes values on on the main thread, at the next frame.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return Create<T>(o =>
            {
                return source.Subscribe(Observer<T>(
                    x => StandInLoop.Post(() => o.OnNext(x)),
                    e => StandInLoop.Post(() => o.OnError(e)),
                    () => StandInLoop.Post(o.OnCompleted)));
            });
        }

        // Every period of game time, counting 0, 1, 2, ...
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Create<long>(o =>
            {
                bool stopped = false;
                long n = 0;
                Action tick = null;
                tick = () =>
                {
                    if (stopped) return;
                    o.OnNext(n++);
                    StandInLoop.After((float)period.TotalSeconds, tick);
                };
                StandInLoop.After((float)period.TotalSeconds, tick);
                return Disposable.Create(() => stopped = true);
            });
        }

        public static IObservable<EventPattern<TEventArgs>> FromEventPattern<TDelegate, TEventArgs>(
            Func<EventHandler<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
        {
            return Create<EventPattern<TEventArgs>>(o =>
            {
                var handler = conversion((sender, e) => o.OnNext(new EventPattern<TEventArgs>(sender, e)));
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });
        }

        // Each value (and the end) passes on once dueTime of game time has gone by, on the main thread.
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Create<T>(o =>
            {
                bool stopped = false;
                float due = (float)dueTime.TotalSeconds;
                var sub = source.Subscribe(Observer<T>(
                    x => StandInLoop.After(due, () => { if (!stopped) o.OnNext(x); }),
                    e => StandInLoop.Post(() => { if (!stopped) o.OnError(e); }),
                    () => StandInLoop.After(due, () => { if (!stopped) o.OnCompleted(); })));
                return Disposable.Create(() => { stopped = true; sub.Dispose(); });
            });
        }

        // Fails with a TimeoutException when dueTime of game time passes with no value since the last one (or the start).
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Create<T>(o =>
            {
                var gate = new object();
                int generation = 0;
                bool stopped = false;
                Action arm = () =>
                {
                    int g;
                    lock (gate) g = ++generation;
                    StandInLoop.After((float)dueTime.TotalSeconds, () =>
                    {
                        lock (gate)
                        {
                            if (stopped || g != generation) return;
                            stopped = true;
                        }
                        o.OnError(new TimeoutException());
                    });
                };
                Func<bool> live = () => { lock (gate) return !stopped; };
                arm();
                var sub = source.Subscribe(Observer<T>(
                    x => { if (live()) { arm(); o.OnNext(x); } },
                    e => { if (live()) { lock (gate) stopped = true; o.OnError(e); } },
                    () => { if (live()) { lock (gate) stopped = true; o.OnCompleted(); } }));
                return Disposable.Create(() => { lock (gate) stopped = true; sub.Dispose(); });
            });
        }

        // The values of each timeSpan of game time, as one list per span (empty when none came).
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan)
        {
            return Create<IList<T>>(o =>
            {
                var gate = new object();
                var list = new List<T>();
                bool stopped = false;
                Func<IList<T>> take = () => { lock (gate) { var l = list; list = new List<T>(); return l; } };
                Action tick = null;
                tick = () =>
                {
                    if (stopped) return;
                    o.OnNext(take());
                    StandInLoop.After((float)timeSpan.TotalSeconds, tick);
                };
                StandInLoop.After((float)timeSpan.TotalSeconds, tick);
                var sub = source.Subscribe(Observer<T>(
                    x => { lock (gate) list.Add(x); },
                    e => { stopped = true; o.OnError(e); },
                    () => { stopped = true; o.OnNext(take()); o.OnCompleted(); }));
                return Disposable.Create(() => { stopped = true; sub.Dispose(); });
            });
        }
    }
}
