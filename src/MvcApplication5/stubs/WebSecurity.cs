// Stand-in for WebMatrix.WebData.WebSecurity (SimpleMembership), which no package registry serves.
namespace WebMatrix.WebData
{
    public static class WebSecurity
    {
        public static void InitializeDatabaseConnection(string connectionStringName, string userTableName, string userIdColumn, string userNameColumn, bool autoCreateTables)
        {
        }
    }
}
