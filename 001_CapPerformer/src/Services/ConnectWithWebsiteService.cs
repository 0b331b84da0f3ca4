/*
 * Talks to the collection website's REST API over HTTP with JSON bodies. Authenticate posts the
 * user's credentials and keeps the returned token. Every other call builds a fresh client through
 * GetClient, which sends that token as a Bearer header, so Authenticate must succeed first for
 * those calls to be authorised. All URLs are built from the website address, the fixed api segment
 * and the API version given at construction.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Common.Dtos;

using Newtonsoft.Json;

namespace CapPerformer.Services
{
    internal class ConnectWithWebsiteService
    {
        readonly string _apiVersion;

        private const string AuthenticateUrl = "Authentication/Authenticate";
        private const string CollectionGetAllCapsUrl = "Collection/GetAllCaps";
        private const string AddOrUpdateCapUrl = "Collection/AddOrUpdateCap";
        private const string DeleteCapUrl = "Collection/DeleteCap";
        private const string UpdateCatalogsUrl = "Collection/UpdateCatalogs";
        private const string UpdateWebsiteInformationUrl = "Collection/UpdateWebsiteInformation";

        string _token;
        string _websiteAddress;

        /// <summary>
        /// Trailing slashes on the address are trimmed, so an address with or without a final slash
        /// yields the same root: the address, then /api/, then the version.
        /// </summary>
        string WebsiteRoot => _websiteAddress.TrimEnd('/') +"/api/" + _apiVersion;

        public ConnectWithWebsiteService(string apiVersion, string websiteAddress)
        {
            _apiVersion = apiVersion;
            _websiteAddress = websiteAddress;
        }

        /// <summary>
        /// Returns false on a non-success status and leaves any earlier token in place; on success
        /// the token from the response body replaces the stored one. It uses a plain client, since
        /// no token exists yet.
        /// </summary>
        public async Task<bool> Authenticate(string username, string password)
        {
            using var client = new HttpClient();

            var user = new UserDto{ Username = username, Password = password };

            var content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");

            using var response = await client.PostAsync($"{WebsiteRoot}/{AuthenticateUrl}", content);

            if (response.IsSuccessStatusCode == false) return false;

            var contentResponse = await response.Content.ReadAsAsync<UserDto>();

            _token = contentResponse.Token;

            return true;
        }

        /// <summary>
        /// Returns the response body as text whatever the status code, so callers must read the
        /// text to tell success from failure. The other post methods behave the same way.
        /// </summary>
        public async Task<string> DeleteCap(CollectionCapDto cap)
        {
            using var client = GetClient();

            var content = new StringContent(JsonConvert.SerializeObject(cap), Encoding.UTF8, "application/json");

            using var response = await client.PostAsync($"{WebsiteRoot}/{DeleteCapUrl}", content);

            return await response.Content.ReadAsStringAsync();
        }

        public async Task<IEnumerable<CollectionCapDto>> GetAllCaps()
        {
            using var client = GetClient();

            using var response = await client.GetAsync($"{WebsiteRoot}/{CollectionGetAllCapsUrl}");

            // Unlike the post methods, a non-success status here throws HttpRequestException
            // instead of returning a body.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadAsAsync<IEnumerable<CollectionCapDto>>();
        }

        public async Task<string> SendNewOrUpdatedCap(CollectionCapDto cap)
        {
            using var client = GetClient();
            
            var content = new StringContent(JsonConvert.SerializeObject(cap), Encoding.UTF8, "application/json");

            using var response = await client.PostAsync($"{WebsiteRoot}/{AddOrUpdateCapUrl}", content);

            return await response.Content.ReadAsStringAsync();
        }

        public async Task<string> UpdateCatalogsInformation(CollectionMenuEntryDto catalogsModel)
        {
            using var client = GetClient();

            var content = new StringContent(JsonConvert.SerializeObject(catalogsModel), Encoding.UTF8, "application/json");

            using var response = await client.PostAsync($"{WebsiteRoot}/{UpdateCatalogsUrl}", content);

            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Only later calls see the new address; the stored token is kept.
        /// </summary>
        public void UpdateWebsiteAddress(string websiteAddress)
        {
            _websiteAddress = websiteAddress;
        }

        public async Task<string> UpdateWebsiteInformation(WebsiteInformationDto websiteInformation)
        {
            using var client = GetClient();

            var content = new StringContent(JsonConvert.SerializeObject(websiteInformation), Encoding.UTF8, "application/json");

            using var response = await client.PostAsync($"{WebsiteRoot}/{UpdateWebsiteInformationUrl}", content);

            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// A new client is created for each call and disposed by that call's using statement. The
        /// 600-second timeout allows up to ten minutes per request.
        /// </summary>
        private HttpClient GetClient()
        {
            return new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(600),
                DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("Bearer", _token) }
            };
        }
    }
}
