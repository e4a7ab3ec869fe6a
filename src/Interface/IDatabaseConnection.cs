/*
 * Declares one parameterless method that hands callers a SQLiteConnection.
 */
using SQLite;

namespace Zennelix.Interface
{
	public interface IDatabaseConnection
	{
		SQLiteConnection DbConnection();
	}
}
