/*
 * Admin pages for managing game records, open only to signed-in users because of the class-level
 * Authorize. Every data operation goes through the injected InterfaceDataBase. GET actions render
 * views, SearchResult answers with JSON, and the POST actions check the antiforgery token before
 * writing. Save makes sure at least two files were posted, then passes the game, the files and the
 * controller itself to InsertGame, which uses the controller to map upload paths on the server.
 */
using MvcApplication5.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace MvcApplication5.Controllers
{
    [Authorize]
    public class AdminController : Controller
    {
        InterfaceDataBase db;

        public AdminController(InterfaceDataBase db)
        {
            this.db = db;
        }

        //
        // GET: /Admin/
        public ActionResult Index()
        {
            return View();
        }
       // going to different html pages depending on what the user chose from the admin page
        //
        // GET: /Admin/searchGame
        public ActionResult searchGame()
        {
            return View();
        }
        //return query for search
        public JsonResult SearchResult(String SearchVal)
        {
            // SearchGames matches the category exactly, so the count is simply the size of that
            // filtered list.
            List<Game_Info> query = db.SearchGames(SearchVal);
            GameData model = new GameData();          
            model.games = query;
            model.count = query.Count;
            return Json(model, JsonRequestBehavior.AllowGet);
        }
        //
        // GET: /Admin/InsertNewGame
        public ActionResult InsertNewGame()
        {           
            return View();
        }

        //
        // GET: /Admin/UpdateGame?id=
        public ActionResult UpdateGame(int id)
        {     
            // SelectGame uses First, so an id that matches no game throws instead of passing a
            // null model to the view.
            Game_Info query = db.SelectGame(id);            
            return View(query);
        }

        // GET: /Admin/ViewAllGames
        public ActionResult ViewAllGames()
        {
            return View(db.ViewAllGames());
        }

        //
        // POST: /Admin/Save
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Save(Game_Info obj, IEnumerable<HttpPostedFileBase> files)
        {
            try
            {
                // Reads the second file entry as a probe. ElementAt(1) throws when fewer than two
                // entries were posted, and a null files sequence also throws. Either way the catch
                // redirects back to the form before anything is stored.
                _ = files.ElementAt(1).ContentLength;
            }
            //wrong input for the files
            catch (Exception)
            {
                ViewBag.error = "Error submitting form";
                return RedirectToAction("InsertNewGame");
            }

            // combination of both files 
            db.InsertGame(obj, files, this);

            return View();
        }

        //
        // POST: /Admin/DeleteGame?id=
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteGame(int id)
        {
            db.DeleteGame(id);
            return View();
        }

        //
        // /Admin/UpdateConfirm
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult UpdateConfirm(Game_Info game_Info)
        {
            db.UpdateGame(game_Info);

            return View();
        }
    }
}
