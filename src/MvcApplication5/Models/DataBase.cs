/*
 * An Entity Framework store for Game_Info records that implements InterfaceDataBase. Db keeps one
 * Database1Entities context for its whole lifetime. Reads filter by category or id, and writes
 * first load the tracked entity, then change, remove or add it before calling SaveChanges.
 * InsertGame saves uploaded files under /Uploads with random names and records their URLs on the
 * entity before adding it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Web;
using System.IO;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace MvcApplication5.Models
{
    public class Db : InterfaceDataBase
    {
        /// <summary>
        /// A single context per Db instance, so entities loaded by one call stay tracked for later
        /// calls.
        /// </summary>
        Database1Entities db = new Database1Entities();

        public List<Game_Info> ViewGames(int category)
        {
            // Categories are compared as exact strings against the stored values.
            if (category == 1) // action 
            {
                var q = db.Game_Info.Where(y => y.category.Equals("Action"));
                return q.ToList();
            }

            else if (category == 2) //sport
            {

                var q = db.Game_Info.Where(y => y.category.Equals("Sport"));
                return q.ToList();
            }

            else if (category == 3) //puzzle
            {

                var q = db.Game_Info.Where(y => y.category.Equals("Puzzle"));
                return q.ToList();
            }

            return new List<Game_Info>();
        }

        public Game_Info SelectGame(int id)
        {
            // First throws InvalidOperationException when no row has this id. UpdateGame and
            // DeleteGame rely on the same behavior.
            var query = (from x in db.Game_Info
                         where x.Id == id
                         select x).First();

            return query;
        }

        public void UpdateGame(Game_Info game_Info)
        {
            Game_Info game = (from x in db.Game_Info
                              where x.Id == game_Info.Id
                              select x).First();

            // Only name and category are copied. The stored image and swf paths keep their
            // existing values.
            game.name = game_Info.name;
            game.category = game_Info.category;

            db.SaveChanges();
        }

        public List<Game_Info> SearchGames(string searchVal)
        {
            List<Game_Info> games = new List<Game_Info>();
            // Loads every row and filters in memory. Equals is ordinal and case-sensitive, so
            // "action" does not match "Action".
            List<Game_Info> query = db.Game_Info.ToList();
            foreach (var game in query)
            {
                if (game.category.Equals(searchVal))
                {
                    games.Add(game);
                }

            }
            return games;
        }

        public void DeleteGame(int id)
        {

            var query = (from x in db.Game_Info
                         where x.Id == id
                         select x).First();

            db.Game_Info.Remove(query);
            db.SaveChanges();
        }


        public void InsertGame(Game_Info obj, IEnumerable<HttpPostedFileBase> files, Controller c)
        {
            // flag stays 0 until the first non-empty file is saved. That file must be an image,
            // and every later non-empty file must be a .swf.
            int flag = 0;

            foreach (var file in files)
            {
                // Empty entries are skipped and do not advance flag. For example, with an empty
                // first entry and a .png second entry, the .png is taken as the image.
                if (file.ContentLength > 0)
                {
                    var extension = Path.GetExtension(file.FileName).ToLower();
                    // The extension is lowercased first, so ".PNG" passes. A rejected file throws
                    // 415, but any file saved earlier in the loop stays on disk.
                    if (!(flag == 0 ? new[] { ".png", ".jpg", ".jpeg", ".gif" } : new[] { ".swf" }).Contains(extension))
                        throw new HttpException(415, "Wrong file type: " + file.FileName);
                    // A new GUID as the name avoids collisions between uploads while keeping the
                    // original extension.
                    var url = "/Uploads/" + Guid.NewGuid() + extension;
                    var path = c.Server.MapPath("~" + url);

                    file.SaveAs(path);

                    if (flag == 0)
                    {
                        obj.src_img = url;
                        flag++;
                    }
                    else
                    {
                        // With several files after the image, each one overwrites src_swf, so the
                        // last one is recorded.
                        obj.src_swf = url;
                    }

                }

            }
            db.Game_Info.Add(obj);
            db.SaveChanges();
        }

        public List<Game_Info> ViewAllGames()
        {
            return db.Game_Info.ToList();
        }
    }

    /// <summary>
    /// The JSON shape returned by SearchResult: the matching games plus their count.
    /// </summary>
    public class GameData
    {
        public List<Game_Info> games { get; set; }

        public int count { get; set; }
    }

    public class Game_Info
    {
        public int Id { get; set; }

        [Display(Name = "Game Name")]
        [Required(ErrorMessage = "This must be a Game Name")]
        public string name { get; set; }

        public string category { get; set; }
        public string src_img { get; set; }
        public string src_swf { get; set; }
    }

    public class Database1Entities : DbContext
    {
        public Database1Entities()
            : base("name=Database1Entities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops EF from building a model from these classes, so the context runs
            // only from the mapping named in its connection string.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<Game_Info> Game_Info { get; set; }
    }
    
    /// <summary>
    /// The contract both controllers receive through their constructors.
    /// </summary>
    public interface InterfaceDataBase
    {
        List<Game_Info> ViewGames(int category);
        List<Game_Info> ViewAllGames();
        List<Game_Info> SearchGames(string searchVal);
        Game_Info SelectGame(int id);
        void UpdateGame(Game_Info game_Info);
        void DeleteGame(int id);
        void InsertGame(Game_Info obj, IEnumerable<HttpPostedFileBase> files, Controller c);
    }
}
