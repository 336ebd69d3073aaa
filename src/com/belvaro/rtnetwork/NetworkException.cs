/*
 * Exception that carries the NetworkStatus the failure was reported with.
 */
using System;

namespace com.belvaro.rtnetwork
{
    public class NetworkException : Exception
    {
        public NetworkStatus status;

        public NetworkException(string err, NetworkStatus status) : base(err)
        {
            this.status = status;
        }

    }
}
