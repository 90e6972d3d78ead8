/*
 * Groups public string constants for the main layout. Because they are const, their values are
 * copied into any code using them at compile time.
 */
namespace BlazorForNative.Resources.Shared
{
    public class MainLayoutKeys
    {
        public const string FitTests = "fit tests";
        public const string ValidationCheck = "Validation Check";
        /// <summary>
        /// nameof yields the identifier's text, so Settings holds "Settings"; renaming it also
        /// changes the value.
        /// </summary>
        public const string Settings = nameof(Settings);
        public const string Help = nameof(Help);
        public const string MyAccount = "My Account";
        public const string Organization = nameof(Organization);
        public const string Billing = nameof(Billing);
        public const string Integrations = nameof(Integrations);
        public const string DataImport = "Data Management";
        public const string RunValidation = "Run Validation";
        public const string ValidationHistory = "Validation History";
        public const string Protocols = nameof(Protocols);
    }
}
