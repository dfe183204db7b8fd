/*
 * Runs after an action finishes and records it, unless the action threw or the request was a GET,
 * HEAD or OPTIONS. The first int argument becomes the object ID and the first argument that is
 * neither a string nor a primitive becomes the body, which Json.NET serialises. These values, the
 * userID query value, the request path and the controller name go to the DataLayer history writer.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http.Filters;
using Newtonsoft.Json;
using WebService.Utils;

namespace WebService.Filters
{
    /// <summary>
    /// Writes each request that changes an object (POST, PUT, DELETE) and succeeds into the object change history
    /// </summary>
    public class ObjectChangeHistoryAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            HttpRequestMessage request = actionExecutedContext.Request;
            if (actionExecutedContext.Exception != null || request.Method == HttpMethod.Get || request.Method == HttpMethod.Head || request.Method == HttpMethod.Options)
                return;

            var arguments = actionExecutedContext.ActionContext.ActionArguments;
            // With no int argument, FirstOrDefault gives a default KeyValuePair, so id.Key is null
            // and no ID value is written.
            var id = arguments.FirstOrDefault(a => a.Value is int);
            // Because only strings and primitives are skipped, a decimal or DateTime argument
            // counts as the body, since neither is primitive.
            object body = arguments.Values.FirstOrDefault(v => v != null && !(v is string) && !v.GetType().IsPrimitive);

            try
            {
                // The path "/api/2/orders/5" splits into "", "api", "2", "orders", "5"; skipping
                // three parts leaves "/orders/5".
                new DataLayer.ObjectChangeHistory().insertIntoObjectHistory(
                    QueryStringHelper.GetInt(HttpContext.Current, "userID"),
                    request.Method.Method,
                    "/" + string.Join("/", request.RequestUri.AbsolutePath.Split('/').Skip(3)),
                    request.RequestUri.PathAndQuery,
                    request.RequestUri.Query,
                    id.Key,
                    id.Key == null ? null : id.Value.ToString(),
                    actionExecutedContext.ActionContext.ControllerContext.ControllerDescriptor.ControllerName,
                    body == null ? null : JsonConvert.SerializeObject(body));
            }
            catch (Exception)
            {
            }
        }
    }
}
