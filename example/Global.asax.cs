using System;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Example
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Products", action = "Index", id = UrlParameter.Optional });
        }

        /// <summary>
        /// Stand-in for sign-in, which the example does not rebuild: a request with ?signin=Role
        /// comes from a signed-in visitor in that role.
        /// </summary>
        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            string role = Request.QueryString["signin"];
            if (!string.IsNullOrEmpty(role))
            {
                Context.User = new GenericPrincipal(new GenericIdentity("visitor"), new[] { role });
            }
        }
    }
}
