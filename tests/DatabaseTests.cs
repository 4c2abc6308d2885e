/*
 * Tests the SQLite-backed Database through one fixture that creates the user data folder under
 * XDG_DATA_HOME, copies the seed SQL script beside the database path and loads it while recording
 * Error events. Every test then uses that same loaded instance, so settings and rows one test
 * writes stay visible to the tests that follow. Together they check seeding, setting round trips,
 * upserts with ordered selects and deletes, dump files replayed into an empty database, and the
 * remote lookup the API answers from.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using IXVALIN;
using RalsaRex;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// A Database started as MainApp starts it (MainApp.cs:725-735), in the tests' empty user
    /// data folder (UserData).
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        /// <summary>
        /// XDG_DATA_HOME must be set: Path.Combine throws on a null part, so DbFile and the
        /// constructor fail without it.
        /// </summary>
        public readonly string DataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// Holds sender.ToString() for each Error event, so a test can assert that loading raised
        /// none.
        /// </summary>
        public readonly List<string> Errors = new List<string>();
        public readonly Database Db;
        /// <summary>
        /// Keeps the result of the parameterless Load call made during construction.
        /// </summary>
        public readonly bool Loaded;

        public string DbFile
        {
            get { return Path.Combine(DataHome, "RCForb_Client_v08", "Client.db"); }
        }

        public DatabaseFixture()
        {
            // File.Copy without overwrite throws if the .sql file already exists, so the folder
            // has to start without it. Building the fixture once for the collection meets that.
            Directory.CreateDirectory(Path.GetDirectoryName(DbFile));
            // As MainApp.cs:729 seeds the folder from the current directory.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.db.sql"), DbFile + ".sql");
            Db = new Database();
            // The handler is attached before Load, so errors raised while seeding are recorded
            // too.
            Db.Error += (sender, e) => Errors.Add(sender.ToString());
            Loaded = Db.Load();
        }

        public void Dispose()
        {
            // The fixture lives for the whole collection, so the database stays open until every
            // test in it has run.
            Db.Dispose();
        }
    }

    [Collection("UserData")]
    public class DatabaseTests
    {
        private readonly DatabaseFixture _f;

        public DatabaseTests(DatabaseFixture fixture)
        {
            _f = fixture;
        }

        [Fact]
        public void SeedsItselfFromTheScriptAtTheUserDataPath()
        {
            Assert.True(_f.Loaded);
            Assert.Empty(_f.Errors);
            // The parameterless Load chose its own path, and this shows it is the one the fixture
            // built from XDG_DATA_HOME.
            Assert.Equal(_f.DbFile, MainApp.DatabaseFile);
            Assert.True(File.Exists(_f.DbFile));
            // Both methods return comma-joined names, so the seed script must produce exactly
            // these tables and columns in this order.
            Assert.Equal("memories,remotes,settings", _f.Db.GetTables());
            Assert.Equal("id,name,description,frequency,mode,filter,ctcss,dcs,rptShift,rptOff", _f.Db.GetTableColumns("memories"));
        }

        [Fact]
        public void SettingsRoundTripAndReachTheFile()
        {
            _f.Db.SaveSetting("cwKeyingFontSize", "12");
            Assert.Equal("12", _f.Db.GetSetting("cwKeyingFontSize"));
            // Saving again under the same key must replace the value, not add one. The quote and
            // percent sign also check that the value is escaped on the way in and back.
            _f.Db.SaveSetting("cwKeyingFontSize", "O'Neil 100%");
            Assert.Equal("O'Neil 100%", _f.Db.GetSetting("cwKeyingFontSize"));
            // A key that was never saved reads as an empty string, not null.
            Assert.Equal("", _f.Db.GetSetting("neverSaved"));

            // A second Database opened on the same file sees the value, so SaveSetting writes
            // through to disk.
            using (Database other = new Database())
            {
                Assert.True(other.Load(_f.DbFile));
                Assert.Equal("O'Neil 100%", other.GetSetting("cwKeyingFontSize"));
            }
        }

        /// <summary>As MemoriesWindow stores, lists and deletes them (MemoriesWindow.cs:311, 652, 759).</summary>
        [Fact]
        public void MemoriesUpsertListInFrequencyOrderAndDelete()
        {
            // These names are in a different order from the table (rptOff comes before rptShift),
            // so values pair with columns by name, not by position.
            string[] cols = { "name", "description", "frequency", "mode", "filter", "ctcss", "dcs", "rptOff", "rptShift" };
            _f.Db.UpdateOrInsert("memories", cols, new[] { "20m", "14.025 MHz", "14025000", "CW", "500", "", "", "", "" }, "frequency = '14025000'");
            _f.Db.UpdateOrInsert("memories", cols, new[] { "40m", "7.074 MHz", "7074000", "USB", "", "", "", "", "" }, "frequency = '7074000'");
            // The where clause matches the row inserted two lines up, so this call updates it. The
            // test expects -1 on this path, and the count of 2 shows no third row was added.
            Assert.Equal(-1, _f.Db.UpdateOrInsert("memories", cols, new[] { "20m CW", "14.025 MHz", "14025000", "CW", "250", "", "", "", "" }, "frequency = '14025000'"));
            Assert.Equal(2, _f.Db.Count("memories", null));

            // Rows are keyed from 0 in result order, and each row starts with id, so index 1 is
            // name, 3 is frequency and 4 is mode. The 7074000 row comes first only if frequency
            // sorts as a number: as text, "14025000" would sort before "7074000".
            SortedDictionary<int, string[]> mems = _f.Db.Select("*", "memories", null, "frequency ASC", "50", "0");
            Assert.Equal(new[] { "40m", "7074000", "USB" }, new[] { mems[0][1], mems[0][3], mems[0][4] });
            Assert.Equal(new[] { "20m CW", "14.025 MHz", "14025000", "CW", "250" }, new[] { mems[1][1], mems[1][2], mems[1][3], mems[1][4], mems[1][5] });

            // Delete returns the number of rows it removed.
            Assert.Equal(1, _f.Db.Delete("memories", "frequency='7074000'"));
            Assert.Equal(1, _f.Db.Count("memories", null));
        }

        [Fact]
        public void DumpRestoresIntoAnEmptyDatabase()
        {
            _f.Db.SaveSetting("dumpNote", "O'Neil 100%");
            Assert.True(_f.Db.Dump());
            // Dump writes into a Dumps folder under the current directory, and its file names
            // start with today's date in MM-dd-yyyy form.
            string dump = Path.Combine("Dumps", DateTime.Now.ToString("MM-dd-yyyy"));
            using (SQLiteConnection restored = new SQLiteConnection("Data Source=:memory:"))
            {
                restored.Open();
                // The table script and the insert script are joined and run as one command against
                // an empty in-memory database, so together they must rebuild the schema and data.
                new SQLiteCommand(File.ReadAllText(dump + ".db.tables.sql") + File.ReadAllText(dump + ".db.inserts.sql"), restored).ExecuteNonQuery();
                // The stored text comes back escaped, and UnEscape must turn it back into exactly
                // what was saved.
                Assert.Equal("O'Neil 100%", _f.Db.UnEscape((string)new SQLiteCommand("SELECT value FROM settings WHERE name = 'dumpNote'", restored).ExecuteScalar()));
            }
            Directory.Delete("Dumps", true);
        }

        /// <summary>MainForm.cs:582-590 looks a remote up by name or orb id.</summary>
        [Fact]
        public void ApiGetOrbDetailsAnswersFromTheRemotesTable()
        {
            // The API reads the remotes table through this static, so it is pointed at the
            // fixture's database.
            SettingsDatabase.DB = _f.Db;
            _f.Db.Insert("remotes", new[] { "id", "name", "domain", "port", "voipport", "unicode" }, new[] { "42", "Hilltop K3", "127.0.0.1", "4525", "4526", "True" });

            // GetOrbDetails returns XML text that XmlDoc parses. The lookup works by remote name
            // here, by id further down, and returns null when neither matches.
            XmlDoc orb = new XmlDoc(API.GetOrbDetails("Hilltop K3"));
            Assert.Equal("Hilltop K3", orb.GetValue("ServerName"));
            Assert.Equal("127.0.0.1", orb.GetValue("Domain"));
            Assert.Equal(4525, orb.GetInt("Port"));
            Assert.Equal(4526, orb.GetInt("VoipPort"));
            Assert.True(orb.GetBool("Unicode"));
            Assert.Equal("Hilltop K3", new XmlDoc(API.GetOrbDetails("42")).GetValue("ServerName"));
            Assert.Null(API.GetOrbDetails("Nowhere"));
        }
    }
}
