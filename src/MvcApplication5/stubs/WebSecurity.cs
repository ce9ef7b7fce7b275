// Stand-in for WebMatrix.WebData.WebSecurity, which no package registry serves: the members this site calls.
using System.Configuration;
using System.Data.Common;
using System.Web.Configuration;
using System.Web.Helpers;
using System.Web.Security;

namespace WebMatrix.WebData
{
    /// <summary>
    /// The connection and user-table names live in static fields that only
    /// InitializeDatabaseConnection sets, so it must run before any other member.
    /// </summary>
    public static class WebSecurity
    {
        static ConnectionStringSettings connection;
        static string userTable, idColumn, nameColumn;

        public static void InitializeDatabaseConnection(string connectionStringName, string userTableName, string userIdColumn, string userNameColumn, bool autoCreateTables)
        {
            connection = WebConfigurationManager.ConnectionStrings[connectionStringName];
            userTable = userTableName;
            idColumn = userIdColumn;
            nameColumn = userNameColumn;
            // Both tables are created only when asked; the membership table's UserId matches the
            // user table's id column.
            if (autoCreateTables)
            {
                Execute($"CREATE TABLE IF NOT EXISTS {userTable} ({idColumn} INTEGER PRIMARY KEY, {nameColumn} TEXT NOT NULL)");
                Execute("CREATE TABLE IF NOT EXISTS webpages_Membership (UserId INTEGER PRIMARY KEY, Password TEXT NOT NULL)");
            }
        }

        public static void CreateUserAndAccount(string userName, string password)
        {
            if (Execute($"SELECT 1 FROM {userTable} WHERE {nameColumn} = @p0", userName) != null)
                throw new MembershipCreateUserException(MembershipCreateStatus.DuplicateUserName);
            // No id is given here, so the database must supply the id column value for the new
            // row.
            Execute($"INSERT INTO {userTable} ({nameColumn}) VALUES (@p0)", userName);
            // The id is found again by name, so names must stay unique; @p0 is userName and @p1
            // the password hash, in argument order.
            Execute($"INSERT INTO webpages_Membership (UserId, Password) SELECT {idColumn}, @p1 FROM {userTable} WHERE {nameColumn} = @p0",
                userName, Crypto.HashPassword(password));
        }

        public static bool Login(string userName, string password)
        {
            // A missing user or a missing membership row gives null, so the login fails without
            // throwing.
            var hash = Execute($"SELECT Password FROM webpages_Membership WHERE UserId = (SELECT {idColumn} FROM {userTable} WHERE {nameColumn} = @p0)", userName) as string;
            if (hash == null || !Crypto.VerifyHashedPassword(hash, password))
                return false;
            // false makes the cookie non-persistent.
            FormsAuthentication.SetAuthCookie(userName, false);
            return true;
        }

        /// <summary>
        /// Opens and disposes a new connection on each call and returns the first column of the
        /// first row, or null when the query returns no rows.
        /// </summary>
        static object Execute(string sql, params object[] values)
        {
            using (var db = DbProviderFactories.GetFactory(connection.ProviderName).CreateConnection())
            {
                db.ConnectionString = connection.ConnectionString;
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    var parameter = command.CreateParameter();
                    // Parameters are named by position, so @p0 in the SQL binds to the first
                    // value, @p1 to the second.
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteScalar();
            }
        }
    }
}
