/*
 * Contract an external system implements: listing and fetching people, creating, updating and
 * deleting fit tests, and authenticating.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ThirdPartyIntegrations
{
    public interface IApiIntegration
    {
        Task<List<ExternalPerson>> GetUsers();

        void UpdateUser();

        Task<ExternalPerson> GetUser(string personId);

        Task<FitTestStructure> CreateFitTest(int fitTestId, FitTestStructure data, CancellationToken ct);

        void DeleteFitTest(FitTestStructure data);

        void UpdateFitTest(FitTestStructure data);

        /// <summary>
        /// The URL and key arrive per call and the tokens come back as AuthResponse.
        /// </summary>
        Task<AuthResponse> Authenticate(string apiUrl, string apiKey, CancellationToken ct);
    }
}
