// Stand-in for the SQLiteNetExtensions package's extension methods on SQLiteConnection.
using System.Collections;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class DeleteOperations
    {
        /// <summary>Deletes every object of the list in one transaction.</summary>
        public static void DeleteAll(this SQLiteConnection connection, IEnumerable objects)
        {
            connection.RunInTransaction(() =>
            {
                foreach (var item in objects)
                    connection.Delete(item);
            });
        }
    }
}
