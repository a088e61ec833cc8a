using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using AlnoTo.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlnoTo.Services
{
    /// <summary>
    /// Calls the university's web API. A failed call gives IsSuccess false and the name of the HTTP
    /// status code ("Unauthorized", "BadRequest") in Message.
    /// </summary>
    public class ApiServices
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>The API's address: the one setting that points the app at its server.</summary>
        public static string UrlBase { get; set; } = "http://localhost:5080/";

        public Task<Response> Get<T>(string url, string tokenType, string token)
        {
            return Send<T>(HttpMethod.Get, url, null, tokenType, token, false);
        }

        public Task<Response> Post<T>(object body, string url, string tokenType, string token)
        {
            return Send<T>(HttpMethod.Post, url, body, tokenType, token, false);
        }

        /// <summary>
        /// Posts the codes of the subjects to withdraw with the student's password. The body is read
        /// on a failure too, because it tells why the withdrawal was refused.
        /// </summary>
        public Task<Response> PostRetreat<T>(List<string> codes, string password, string url, string tokenType, string token)
        {
            return Send<T>(HttpMethod.Post, url, new { codes, password }, tokenType, token, true);
        }

        public Task<Response> GetLogin(string url)
        {
            return Send<JObject>(HttpMethod.Get, url, null, null, null, false);
        }

        async Task<Response> Send<T>(HttpMethod method, string url, object body, string tokenType, string token, bool resultOnFailure)
        {
            try
            {
                var request = new HttpRequestMessage(method, new Uri(new Uri(UrlBase), url));
                if (!string.IsNullOrWhiteSpace(tokenType))
                    request.Headers.Authorization = new AuthenticationHeaderValue(tokenType.Trim(), token);
                if (method == HttpMethod.Post)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

                using (var response = await client.SendAsync(request))
                {
                    var content = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        return new Response
                        {
                            IsSuccess = false,
                            Message = response.StatusCode.ToString(),
                            Result = resultOnFailure ? JsonConvert.DeserializeObject<T>(content) : null,
                        };
                    }

                    return new Response { IsSuccess = true, Result = JsonConvert.DeserializeObject<T>(content) };
                }
            }
            catch (Exception ex)
            {
                return new Response { IsSuccess = false, Message = ex.Message };
            }
        }
    }
}
