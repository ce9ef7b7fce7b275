/*
 * At startup, registers the default route and sets a resolver that builds any type with an
 * InterfaceDataBase constructor by passing it a new Db, so controllers get their data source.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcApplication5.Models;

namespace MvcApplication5
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional });

            DependencyResolver.SetResolver(
                t => t.GetConstructor(new[] { typeof(InterfaceDataBase) })?.Invoke(new object[] { new Db() }),
                t => new object[0]);
        }
    }
}
