// Stand-in for System.Web.Http.Cors (package Microsoft.AspNet.WebApi.Cors, not served): EnableCorsAttribute and HttpConfiguration.EnableCors add the CORS headers they are given.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;

namespace System.Web.Http.Cors
{
    /// <summary>A CORS policy: allowed origins, headers and methods ("*" or comma-separated lists).
    /// On a controller or action it adds the headers to that action's responses.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class EnableCorsAttribute : ActionFilterAttribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
            : this(origins, headers, methods, null)
        {
        }

        public EnableCorsAttribute(string origins, string headers, string methods, string exposedHeaders)
        {
            Origins = Split(origins);
            Headers = Split(headers);
            Methods = Split(methods);
            ExposedHeaders = Split(exposedHeaders);
        }

        public IList<string> Origins { get; }
        public IList<string> Headers { get; }
        public IList<string> Methods { get; }
        public IList<string> ExposedHeaders { get; }
        public bool SupportsCredentials { get; set; }
        /// <summary>Seconds a browser may cache a preflight answer; negative: not sent.</summary>
        public long PreflightMaxAge { get; set; } = -1;

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Response != null)
                AddHeaders(actionExecutedContext.Request, actionExecutedContext.Response, false);
        }

        private static IList<string> Split(string list)
        {
            if (string.IsNullOrWhiteSpace(list)) return new List<string>();
            return list.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        private static bool IsAny(IList<string> list) => list.Contains("*");

        /// <summary>Sets the Access-Control-* headers of this policy on a response to the given request.</summary>
        internal void AddHeaders(HttpRequestMessage request, HttpResponseMessage response, bool preflight)
        {
            string origin = request.Headers.TryGetValues("Origin", out var o) ? o.FirstOrDefault() : null;
            string allowOrigin;
            if (origin != null)
            {
                if (IsAny(Origins))
                    allowOrigin = SupportsCredentials ? origin : "*";
                else if (Origins.Any(x => string.Equals(x.TrimEnd('/'), origin.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)))
                    allowOrigin = origin;
                else
                    return; // origin not allowed: no CORS headers
                if (allowOrigin != "*") response.Headers.Vary.Add("Origin");
            }
            else
            {
                allowOrigin = string.Join(",", Origins);
                if (allowOrigin.Length == 0) return;
            }

            Set(response, "Access-Control-Allow-Origin", allowOrigin);
            if (SupportsCredentials) Set(response, "Access-Control-Allow-Credentials", "true");
            if (ExposedHeaders.Count > 0) Set(response, "Access-Control-Expose-Headers", string.Join(",", ExposedHeaders));

            string requestedMethod = request.Headers.TryGetValues("Access-Control-Request-Method", out var m) ? m.FirstOrDefault() : null;
            string requestedHeaders = request.Headers.TryGetValues("Access-Control-Request-Headers", out var h) ? string.Join(",", h) : null;

            string methods = IsAny(Methods) ? (requestedMethod ?? "GET,POST,PUT,DELETE,OPTIONS") : string.Join(",", Methods);
            if (methods.Length > 0) Set(response, "Access-Control-Allow-Methods", methods);
            string headers = IsAny(Headers) ? (requestedHeaders ?? "*") : string.Join(",", Headers);
            if (headers.Length > 0) Set(response, "Access-Control-Allow-Headers", headers);
            if (preflight && PreflightMaxAge >= 0) Set(response, "Access-Control-Max-Age", PreflightMaxAge.ToString());
        }

        private static void Set(HttpResponseMessage response, string name, string value)
        {
            response.Headers.Remove(name);
            response.Headers.TryAddWithoutValidation(name, value);
        }
    }

    /// <summary>Applies one policy to every request of the configuration and answers preflight OPTIONS requests.</summary>
    internal class CorsMessageHandler : DelegatingHandler
    {
        private readonly EnableCorsAttribute _policy;

        public CorsMessageHandler(EnableCorsAttribute policy)
        {
            _policy = policy;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            bool preflight = request.Method == HttpMethod.Options
                && request.Headers.Contains("Origin")
                && request.Headers.Contains("Access-Control-Request-Method");
            if (preflight)
            {
                var answer = request.CreateResponse(HttpStatusCode.OK);
                _policy.AddHeaders(request, answer, true);
                return answer;
            }
            var response = await base.SendAsync(request, cancellationToken);
            if (response != null && !response.Headers.Contains("Access-Control-Allow-Origin"))
                _policy.AddHeaders(request, response, false);
            return response;
        }
    }

    public static class CorsHttpConfigurationExtensions
    {
        /// <summary>Turns CORS on: [EnableCors] attributes on controllers and actions add their headers.</summary>
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            EnableCors(httpConfiguration, null);
        }

        /// <summary>Turns CORS on with a policy for every request (preflight OPTIONS answered here);
        /// [EnableCors] attributes on controllers and actions still set their own headers.</summary>
        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute defaultPolicy)
        {
            if (httpConfiguration == null) throw new ArgumentNullException(nameof(httpConfiguration));
            if (defaultPolicy != null)
                httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(defaultPolicy));
        }
    }
}
