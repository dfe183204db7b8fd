using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackEnd.Tests
{
    // Calls the running service (scripts/start.sh) over HTTP and reads its JSON answers.
    public static class Api
    {
        public static readonly string Root = "http://127.0.0.1:" + (System.Environment.GetEnvironmentVariable("HTTP_PORT") ?? "8080") + "/";
        static readonly HttpClient client = new HttpClient();
        static int next = new System.Random().Next(100000, 900000) * 100;

        // an id no other test and no seeded row uses (customers, users and the like that the routes take as given)
        public static int NewID() => System.Threading.Interlocked.Increment(ref next);

        public class Answer
        {
            public HttpStatusCode Status;
            public string Text;
            public JToken Json => string.IsNullOrEmpty(Text) ? null : JToken.Parse(Text);
        }

        public static Answer Send(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, Root + path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = client.SendAsync(request).Result;
            return new Answer { Status = response.StatusCode, Text = response.Content.ReadAsStringAsync().Result };
        }

        public static Answer Get(string path) => Send(HttpMethod.Get, path);
        public static Answer Post(string path, object body) => Send(HttpMethod.Post, path, body);
        public static Answer Put(string path, object body) => Send(HttpMethod.Put, path, body);
        public static Answer Delete(string path) => Send(HttpMethod.Delete, path);
    }
}
