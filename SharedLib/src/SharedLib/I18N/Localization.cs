using System.Globalization;

namespace SharedLib.I18N
{

    /// <summary>
    /// Supported codes and the cache are static and shared by every caller.
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// The first entry is the fallback whenever no closer match exists, so the list must not be
        /// empty.
        /// </summary>
        public static List<String> supportedLanguageCodes = new List<string> { "en-US" };

        /// <summary>
        /// A Cache to store already found cache to avoid costly string comparisons . 
        /// </summary>
        public static Dictionary<string, string> LanguageCodeCache = new Dictionary<string, string>();

        /// <summary>
        /// Find the closes language by:
        ///    -Try to find a language code that is an exact match
        ///    -Try to find a code that has same 2 letter start
        ///    -Try to find a code that has same 2 letter start and from a lang that has for sure all our translations
        /// </summary>
        /// <param name="requestedLanguageCode"></param>
        /// <returns></returns>
        public static string FindClosestLanguage(string requestedLanguageCode)
        {
            // Returns null for blank input or when no languages are configured.
            if (string.IsNullOrWhiteSpace(requestedLanguageCode) || supportedLanguageCodes == null || !supportedLanguageCodes.Any())
            {
                return null;
            }

            // We use a cache because string comparisions are very slow we want to avoid them as often as possible
            if(LanguageCodeCache.TryGetValue(requestedLanguageCode, out var cachedLanguageCode))
            {
                // Cache keys are the raw requested code, so "EN-us" and "en-US" are cached
                // separately.
                return cachedLanguageCode;
            }

            // Normalize to avoid eventual problems
            string normalizedRequestedLanguageCode = requestedLanguageCode.ToLowerInvariant();
            // Normalize all the languages too
            List<string> normalizedSupportedLanguageCodes = supportedLanguageCodes.Select(s => s.ToLowerInvariant()).ToList();

            // First try to find a straight match
            if (normalizedSupportedLanguageCodes.Contains(normalizedRequestedLanguageCode))
            {
                // Returns the supported code in its configured casing. Exact matches are not
                // cached.
                return supportedLanguageCodes.First(s => s.Equals(requestedLanguageCode, StringComparison.InvariantCultureIgnoreCase));
            }

            // Should not be possible... But hey better safe than onsorry
            CultureInfo requestedCultureInfo = null;
            try
            {
                requestedCultureInfo = new CultureInfo(normalizedRequestedLanguageCode);
            }
            catch (CultureNotFoundException exc)
            {
                // Unknown culture names fall back to the first supported language without caching.
                return supportedLanguageCodes[0];
            }
            // For example, "en-GB" gives "en".
            string requestedParentCultureCode = requestedCultureInfo.TwoLetterISOLanguageName.ToLowerInvariant();

            //First try to find a parent path.. this is maybe worst case dont know
            if (normalizedSupportedLanguageCodes.Contains(requestedParentCultureCode))
            {
                // Matches a supported neutral code such as "en" and caches it.
                LanguageCodeCache[requestedLanguageCode] = supportedLanguageCodes.First(s => s.Equals(requestedParentCultureCode, StringComparison.InvariantCultureIgnoreCase));
                return LanguageCodeCache[requestedLanguageCode];
            }

            // Well then we just take the same 2 letter language that is supported maybe a en-gb instead of en-us for example
            foreach (string cultureName in supportedLanguageCodes)
            {
                try
                {
                    string supportedCultureParentName = new CultureInfo(cultureName).TwoLetterISOLanguageName.ToLowerInvariant();

                    // Picks the first specific culture with the same language, for example "en-US"
                    // for a request of "en-GB". Neutral codes are skipped.
                    if (!cultureName.Equals(requestedParentCultureCode, StringComparison.InvariantCultureIgnoreCase) && supportedCultureParentName.Equals(requestedParentCultureCode) && !cultureName.Equals(supportedCultureParentName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        LanguageCodeCache[requestedLanguageCode] = cultureName;
                        return cultureName;
                    }
                }
                catch (CultureNotFoundException ex)
                {

                }
            }

            // No closer match found, fall back to the first supported language

            LanguageCodeCache[requestedLanguageCode] = supportedLanguageCodes[0];
            // Every request that reaches this point resolves to and caches the first supported
            // language.
            return supportedLanguageCodes[0];
        }

    }
}
