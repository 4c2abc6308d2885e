namespace IXVALIN
{
    /// <summary>
    /// The client's database, for code that has no MainApp at hand. MainApp sets it on start.
    /// </summary>
    public static class SettingsDatabase
    {
        public static RCFgui_Test.Database DB = null;
    }
}
