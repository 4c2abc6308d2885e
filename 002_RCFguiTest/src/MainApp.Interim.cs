// Stands in for MainApp.cs until it compiles (it needs MainForm, RadioClient and more): only the
// path Database.cs reads, copied from MainApp.cs:38. Drop this file when MainApp.cs joins the build.
using System.IO;

namespace RCFgui_Test
{
    public class MainApp
    {
        public static readonly string DatabaseFile = Utils.GetUserDataPath() + Path.DirectorySeparatorChar + "Client.db";
    }
}
