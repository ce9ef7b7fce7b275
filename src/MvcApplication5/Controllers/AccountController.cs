/*
 * Serves the sign-in and sign-up pages. The GET actions render empty forms, and the POST actions
 * check the anti-forgery token, then pass the names and passwords to WebSecurity, which checks or
 * stores them and sets the sign-in cookie.
 */
using System.Web.Mvc;
using System.Web.Security;
using MvcApplication5.Filters;
using WebMatrix.WebData;

namespace MvcApplication5.Controllers
{
    [InitializeSimpleMembership]
    public class AccountController : Controller
    {
        public ActionResult Login()
        {
            return View();
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Login(string userName, string password, string returnUrl)
        {
            if (WebSecurity.Login(userName, password))
            {
                // Only a local returnUrl is followed; an absolute URL to another host, or a
                // missing one, sends the user to /Admin instead.
                return Redirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/Admin");
            }
            // A failed login shows the same form again, with the message in ViewBag.error.
            ViewBag.error = "The user name or password is wrong.";
            return View();
        }

        public ActionResult Register()
        {
            return View();
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Register(string userName, string password)
        {
            try
            {
                WebSecurity.CreateUserAndAccount(userName, password);
            }
            catch (MembershipCreateUserException)
            {
                // The duplicate-name check in WebSecurity is what throws this exception here, so
                // the message names that cause.
                ViewBag.error = "That user name is already taken.";
                return View();
            }
            // The new user is signed in before the redirect; the result is not checked.
            WebSecurity.Login(userName, password);
            return Redirect("/Admin");
        }
    }
}
