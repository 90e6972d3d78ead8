namespace Api.Client.Factories
{
    /// <summary>
    /// Hands the UI the IClient it talks to; each program registers the subclass that builds its own client.
    /// </summary>
    public abstract class BaseClientFactory
    {
        public abstract IClient GetClient();
    }
}
