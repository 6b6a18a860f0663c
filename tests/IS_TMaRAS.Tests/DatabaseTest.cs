using IS_TMaRAS.Databases;
using Microsoft.Data.Sqlite;
using System;
using System.Globalization;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IS_TMaRAS.Tests
{
    /// <summary>
    /// Each test works on a fresh copy of the shipped FSTEC_Database.db in its own temp folder,
    /// made the current directory (the program opens the file by relative name), under ru-RU.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        readonly string previousDirectory = Directory.GetCurrentDirectory();
        readonly CultureInfo previousCulture = CultureInfo.CurrentCulture;
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "IS_TMaRAS_" + Guid.NewGuid().ToString("N"));

        protected readonly SQLLiteDB_Connector Db = new SQLLiteDB_Connector("FSTEC_Database.db");

        protected DatabaseTest()
        {
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "FSTEC_Database.db"), Path.Combine(Folder, "FSTEC_Database.db"));
            Directory.SetCurrentDirectory(Folder);
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ru-RU");
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = previousCulture;
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}
