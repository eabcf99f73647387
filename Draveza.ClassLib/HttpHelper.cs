/*
 * Sends JSON requests to the configured server and reads every answer as a ResponseModel envelope.
 * SetConfigration must run before any call, because it sets the base address and the headers the
 * shared client sends. Get and Post first await Ready, which starts a sign-in only when none is
 * running or finished; the typed overloads then pass the answer through Data, which unwraps it or
 * throws.
 */
using System.Net.Http.Headers;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Draveza.ClassLib
{
    /// <summary>
    /// One HTTP client for the whole app. It signs in once, before the first call, and then sends
    /// the token, the machine code and the user agent with every call.
    /// </summary>
    public static class HttpHelper
    {
        private static readonly HttpClient client = new();
        private static string loginUrl, userName, password;
        /// <summary>
        /// Shared by all callers: while one sign-in is pending, every later call awaits the same
        /// task instead of starting another.
        /// </summary>
        private static Task signIn;

        public static void SetConfigration(string baseUrl, string loginUrl, string userName, string password, string machineCode, string userAgent)
        {
            client.BaseAddress = new Uri(baseUrl);
            client.DefaultRequestHeaders.Add("MachineCode", machineCode);
            client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
            HttpHelper.loginUrl = loginUrl;
            HttpHelper.userName = userName;
            HttpHelper.password = password;
        }

        private static async Task SignIn()
        {
            // Calls Send directly rather than Post, because Post awaits Ready and would wait on
            // the very task this method is running in.
            var response = await Send(HttpMethod.Post, loginUrl, new { UserName = userName, Password = password });
            // The token from the login answer becomes the default Bearer header, so every later
            // request on the shared client carries it.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Data<string>(response));
        }

        private static async Task<ResponseModel> Send(HttpMethod method, string url, object body)
        {
            using var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            using var response = await client.SendAsync(request);
            // The envelope is read from the body for any HTTP status, leaving Success for the
            // caller or Data to judge.
            return JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A refusal becomes an exception carrying the server's message.
        /// </summary>
        private static T Data<T>(ResponseModel response)
        {
            if (response.Success != 1)
            {
                throw new Exception(response.Message);
            }
            // A success with no Data gives default(T), for example null for a model or 0 for a
            // number.
            return response.Data == null ? default : response.Data.ToObject<T>();
        }

        /// <summary>
        /// A failed sign-in is tried again on the next call.
        /// </summary>
        private static async Task Ready()
        {
            try
            {
                await (signIn ??= SignIn());
            }
            catch
            {
                // Without this reset, the ??= in the try would keep handing every later call the
                // same faulted task.
                signIn = null;
                throw;
            }
        }

        public static async Task<ResponseModel> Get(string url)
        {
            await Ready();
            return await Send(HttpMethod.Get, url, null);
        }

        public static async Task<ResponseModel> Post(string url, object body = null)
        {
            await Ready();
            return await Send(HttpMethod.Post, url, body);
        }

        public static async Task<T> Get<T>(string url) => Data<T>(await Get(url));

        public static async Task<T> Post<T>(string url, object body = null) => Data<T>(await Post(url, body));
    }
}
