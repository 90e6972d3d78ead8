/*
 * Holds an API key and a type string, both defaulting to empty.
 */
namespace Domain.Services.EmailService
{
    public class EmailOptions
    {
        public string APIKey { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
    }
}
