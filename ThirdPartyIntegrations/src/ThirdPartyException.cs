using System;

namespace ThirdPartyIntegrations
{
    /// <summary>
    /// Exception for integration failures; each constructor passes its arguments straight to
    /// Exception.
    /// </summary>
    public class ThirdPartyException : Exception
    {
        public ThirdPartyException() : base() { }
        public ThirdPartyException(string message) : base(message) { }
        public ThirdPartyException(string message, Exception inner) : base(message, inner) { }
    }
}
