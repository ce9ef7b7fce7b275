/*
 * Public pages for browsing and playing games. ViewGames lists one category from the injected
 * store, and Play hands the query-string name and source to its view unchanged through ViewBag.
 */
using MvcApplication5.Models;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace MvcApplication5.Controllers
{
    public class GameController : Controller
    {
        InterfaceDataBase db;

        public GameController(InterfaceDataBase db)
        {
            this.db = db;
        }

        // GET: Game/ViewGames?category=
        public ActionResult ViewGames(int category)
        {
            // Category 1, 2 and 3 select Action, Sport and Puzzle. Any other number gives an empty
            // list.
            List<Game_Info> query = db.ViewGames(category);

            return View(query);
        }

        public ActionResult ViewImages()
        {
            return View();
        }
           
        [HttpGet]
        public ActionResult Play(string gamename, string src)
        {
            ViewBag.name = gamename;
            ViewBag.src = src;

            return View();
        }
    }
}
