/*
 * Extension methods on HttpContext that read typed values from the query string and fall back to
 * defaults when a value is missing or malformed.
 */
using System;
using System.Web;

namespace WebService.Utils
{
    public static class QueryStringHelper
    {
        public static bool GetIncludeDeleted(this HttpContext currentContext)
        {
            // Behaves like GetBoolValue with "includeDeleted".
            string param = currentContext.Request.QueryString["includeDeleted"];

            if (param == null) { return false; }

            // Only a case-insensitive "true" counts; "1" or "yes" give false.
            if (param.ToLower() == "true") { return true; } else { return false; }
        }

        public static int? GetInt(this HttpContext currentContext, string parameter = "")
        {
            int? returnableValue = null;
            // An empty or omitted name reads "ID"; a value that is not an integer returns null.
            parameter = parameter == "" ? "ID" : parameter;

            int output;
            if (currentContext.Request.QueryString[parameter] != null && int.TryParse(currentContext.Request.QueryString[parameter].ToString(), out output))
            {
                returnableValue = output;
            }

            return returnableValue;
        }

        public static bool? GetBool(this HttpContext currentContext, string parameter)
        {
            string param = currentContext.Request.QueryString[parameter];

            // Unlike GetBoolValue, absence gives null, so callers can tell it apart from an
            // explicit false.
            if (param == null) { return null; }

            if (param.ToLower() == "true") { return true; } else { return false; }
        }

        public static bool GetBoolValue(this HttpContext currentContext, string parameter)
        {
            string param = currentContext.Request.QueryString[parameter];

            if (param == null) { return false; }

            if (param.ToLower() == "true") { return true; } else { return false; }
        }

        public static string GetString(this HttpContext currentContext, string parameter = "")
        {
            string returnableValue = null;
            // An omitted name reads "Name". Values are trimmed, and whitespace-only ones return
            // null.
            parameter = parameter == "" ? "Name" : parameter;

            if (HttpContext.Current.Request.QueryString[parameter] != null && HttpContext.Current.Request.QueryString[parameter].ToString().Trim() != "")
            {
                returnableValue = HttpContext.Current.Request.QueryString[parameter].ToString().Trim();
            }

            return returnableValue;
        }

    }
}
