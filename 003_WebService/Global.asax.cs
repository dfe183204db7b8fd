/*
 * Configures Web API once at application start. Attribute routes are mapped first, then the change
 * history filter is added for every action, then the convention route
 * api/{language_id}/{controller}/{id} with an optional id.
 */
using System;
using System.Web.Http;

namespace WebService
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configure(config =>
            {
                config.MapHttpAttributeRoutes();
                // Because this filter sits in config.Filters, it runs after every Web API action,
                // not only the ones marked with it.
                config.Filters.Add(new Filters.ObjectChangeHistoryAttribute());

                config.Routes.MapHttpRoute(
                    name: "DefaultApi",
                    routeTemplate: "api/{language_id}/{controller}/{id}",
                    defaults: new { id = RouteParameter.Optional }
                );
            });
        }
    }
}
