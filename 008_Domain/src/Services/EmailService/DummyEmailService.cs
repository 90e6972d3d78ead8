using Azure.Messaging;
using Domain.Models.FitTest;
using Microsoft.Extensions.Options;

namespace Domain.Services.EmailService
{
    /// <summary>
    /// Holds email options but defines no members of its own here.
    /// </summary>
    public class DummyEmailService : IEmailService
    {
        private readonly EmailOptions _options;
        public DummyEmailService(IOptions<EmailOptions> options)
        {
            _options = options.Value;
        }
    }
}
