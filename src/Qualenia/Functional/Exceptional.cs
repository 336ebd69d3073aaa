/*
 * Exceptional holds either a result or the exception thrown while computing it. Exceptional.From
 * runs a function and catches whatever it throws. Bind and SelectMany chain steps so that the
 * first exception skips every later step and is carried through unchanged. Match finally turns
 * either case into one value.
 */
using System;

namespace qualenia.Functional
{
    /// <summary>
    /// A value, or the exception raised in its place.
    /// </summary>
    public class Exceptional<T>
    {
        private readonly T _value;
        private readonly Exception _exception;

        public Exceptional(T value)
        {
            _value = value;
        }

        private Exceptional(Exception exception)
        {
            _exception = exception;
        }

        public static Exceptional<T> Raise(Exception exception)
        {
            return new Exceptional<T>(exception);
        }

        public R Match<R>(Func<T, R> selectOk, Func<Exception, R> selectExn)
        {
            // Success is decided only by the exception being null, so a wrapped null value still
            // counts as a result.
            return _exception == null ? selectOk(_value) : selectExn(_exception);
        }

        public Exceptional<R> Bind<R>(Func<T, Exceptional<R>> f)
        {
            // The stored exception is rewrapped under the new result type without running f.
            return _exception == null ? f(_value) : Exceptional<R>.Raise(_exception);
        }

        public Exceptional<R> SelectMany<R>(Func<T, Exceptional<R>> f)
        {
            return Bind(f);
        }
    }

    public static class Exceptional
    {
        public static Exceptional<T> From<T>(Func<T> f)
        {
            try
            {
                return new Exceptional<T>(f());
            }
            catch (Exception ex)
            {
                return Exceptional<T>.Raise(ex);
            }
        }
    }
}
