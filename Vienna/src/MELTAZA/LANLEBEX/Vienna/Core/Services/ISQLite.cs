/*
 * Hides how an asynchronous SQLite connection is obtained behind one method.
 */
using SQLite;

namespace MELTAZA.LANLEBEX.Vienna.Core.Services
{
    public interface ISQLite
    {
        SQLiteAsyncConnection GetConnection();
    }
}
