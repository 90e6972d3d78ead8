namespace Domain.Entities
{
    // Reference to these enum types are provided to client consumers of the client api, so please ensure none are altered or removed as it would break those clients.
    public enum CommunicationMethodType
    {
        Email =0,
        SMS = 1
    }

    public enum CommunicationMethodStatus
    {
        NotYetValidated = 0,
        Validated = 1,
        EmailBounced = 2,
        EmailUnsubscribed = 3,
        EmailError = 4,
        /// <summary>
        /// Spelling is part of the public contract; renaming it would break clients that bind by
        /// name.
        /// </summary>
        SuccessdfulDelivery = 5,
        SmSError = 6,
        SMSUnsubscribed = 7

    }

    /// <summary>
    /// Enabled defaults to true and Status to NotYetValidated, since that is value zero.
    /// </summary>
    internal class CommunicationMethod : _BaseEntity
    {
        public CommunicationMethod()
        {

        }

        public CommunicationMethodType Type { get; set; }
        /// <summary>
        /// required makes every initializer set Value at compile time.
        /// </summary>
        public required string Value { get; set; }
        public int PersonId { get; set; }
        public Person Person { get; set; }
        public bool Enabled { get; set; } = true;

        public CommunicationMethodStatus Status { get; set; }

        public DateTimeOffset? MostRecentAttempt { get; set; }
        public DateTimeOffset? LastSuccessfulDelivery { get; set; }

    }

}
