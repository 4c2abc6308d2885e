using System;
using System.Windows.Forms;
using Xunit;

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// The tool windows MainForm creates, driven through their own controls (found by the names
    /// their InitializeComponent gives them), under Xvfb.
    /// </summary>
    [Collection("Database")]
    public class WindowTests
    {
        private readonly DatabaseFixture _f;

        public WindowTests(DatabaseFixture fixture)
        {
            _f = fixture;
        }

        private static T Find<T>(Control window, string name) where T : Control
        {
            return (T)window.Controls.Find(name, true)[0];
        }

        [Fact]
        public void LobbyListsTheRemotesFavouritesFirstAndConnectRequestCarriesTheSelectedOne()
        {
            string[] cols = { "id", "name", "radio", "city", "country", "domain", "port", "voipport", "unicode", "fav" };
            _f.Db.Insert("remotes", cols, new[] { "7", "Valley", "K3", "Boulder", "USA", "localhost", "4625", "13", "0", "0" });
            _f.Db.Insert("remotes", cols, new[] { "8", "Seaside", "FT-991", "Brest", "France", "127.0.0.1", "4525", "4526", "1", "1" });

            using (LobbyWindow lobby = new LobbyWindow())
            {
                lobby.Init(null, _f.Db);
                lobby.Show();
                DataGridView grid = Find<DataGridView>(lobby, "dataGridView");
                Assert.Equal(_f.Db.Count("remotes", null), grid.Rows.Count);
                Assert.Equal(new object[] { "Seaside", "FT-991", "Brest, France", "127.0.0.1:4525" },
                    new[] { grid.Rows[0].Cells["name"].Value, grid.Rows[0].Cells["radio"].Value, grid.Rows[0].Cells["location"].Value, grid.Rows[0].Cells["host"].Value });

                string request = null;
                lobby.ConnectRequest += (sender, e) => request = String.Join("|", lobby.OrbId, lobby.RemoteName, lobby.Host, lobby.Port, lobby.VoipPort, lobby.Unicode);
                foreach (DataGridViewRow row in grid.Rows)
                    row.Selected = (string)row.Cells["name"].Value == "Valley";
                Find<Button>(lobby, "buttonConnect").PerformClick();
                Assert.Equal("7|Valley|localhost|4625|13|False", request);
            }
        }
    }
}
