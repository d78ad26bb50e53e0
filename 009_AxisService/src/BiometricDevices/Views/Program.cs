/*
 * Exception that carries only a message, passed unchanged to Exception.
 */
using System;

namespace BiometricDevices.Views
{

    class SyncException : Exception
    {
        public SyncException(string v) : base(v)
        {
        }
    }
}
