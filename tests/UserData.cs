using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace RCFgui_Test.Tests
{
    /// <summary>
    /// All tests share one empty user data folder, set before any test runs: MainApp fixes its
    /// paths the first time it is touched.
    /// </summary>
    internal static class UserData
    {
        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "rcf-tests-" + Guid.NewGuid().ToString("N")));
        }
    }
}
