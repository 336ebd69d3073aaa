/*
 * Option is a struct, so its default value, and None, have isSome false. The constructor is
 * internal, so callers outside the assembly make options through Some, Return or None. Match and
 * MatchAction are the only ways to reach the value.
 */
using System;

namespace qualenia.Functional
{
    /// <summary>
    /// A value that may be missing. Some(null) is None.
    /// </summary>
    public struct Option<T>
    {
        private readonly T value;
        private readonly bool isSome;

        internal Option(T value)
        {
            this.value = value;
            // For reference and nullable types a null input gives None:
            // ((string)null).Some().IsNone is true. For a non-nullable value type the comparison
            // never fails, so the option is always Some.
            this.isSome = value != null;
        }

        public static Option<T> None
        {
            get { return new Option<T>(); }
        }

        public bool IsSome
        {
            get { return isSome; }
        }

        public bool IsNone
        {
            get { return !isSome; }
        }

        public R Match<R>(Func<T, R> some, Func<R> none)
        {
            return isSome ? some(value) : none();
        }

        /// <summary>
        /// With none omitted, a None option does nothing.
        /// </summary>
        public void MatchAction(Action<T> some, Action none = null)
        {
            if (isSome)
            {
                some(value);
            }
            else if (none != null)
            {
                none();
            }
        }
    }

    public static class Option
    {
        /// <summary>
        /// Some is an extension, so it can be written as value.Some(); Return behaves the same.
        /// </summary>
        public static Option<T> Some<T>(this T value)
        {
            return new Option<T>(value);
        }

        public static Option<T> Return<T>(T value)
        {
            return new Option<T>(value);
        }

        public static Option<T> None<T>()
        {
            return Option<T>.None;
        }
    }
}
