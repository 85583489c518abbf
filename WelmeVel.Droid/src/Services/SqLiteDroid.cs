/*
 * Gives shared code, through ISQLite, an async SQLite connection to a database file in the app's
 * personal folder, with DateTime values stored as ticks; the class also holds a private
 * stream-copy helper.
 */
using System.IO;
using WelmeVel.Droid.Services;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using SQLite;
using Xamarin.Forms;

namespace WelmeVel.Droid.Services
{
    internal class SqLiteDroid : ISQLite
    {
        public SQLiteAsyncConnection GetConnection()
        {
            var sqliteFilename = "ObBTterm.db3";
            var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var path = Path.Combine(documentsPath, sqliteFilename);

            return new SQLiteAsyncConnection(path, storeDateTimeAsTicks: true);
        }

        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            // Copies in 256-byte chunks until Read returns 0, and only bytesRead bytes of a final
            // partial chunk are written; both streams are closed afterwards.
            int Length = 256;
            var buffer = new byte[Length];
            var bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        }
    }
}
