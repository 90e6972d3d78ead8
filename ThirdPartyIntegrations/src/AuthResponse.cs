/*
 * Carries the access and refresh tokens and optional expiry returned by authentication; every
 * value may be null.
 */
using System;
using System.Reflection.Metadata;
using ThirdPartyIntegrations;

namespace ThirdPartyIntegrations
{
    public class AuthResponse
    {
        public string? AccessToken { get; set; }
        public string? RefreshToken { get; set; }
        public DateTimeOffset? ExpirationDate { get; set; }
    }
}
