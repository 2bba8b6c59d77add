using System.Runtime.InteropServices;

namespace ApplicationFramework.Tests
{
    /// <summary>
    /// Under Mono, Application.ExecutablePath is the process's first argument: in a test run, the
    /// test host. This makes it the program's own path, as "mono PROGRAM.exe" would, so the code
    /// finds what ships beside the program. SeltaLia's tests compile this file too.
    /// </summary>
    public static class ProgramPath
    {
        [DllImport("__Internal")] static extern int mono_runtime_set_main_args(int argc, string[] argv);

        public static void Set(string exePath)
        {
            mono_runtime_set_main_args(1, new[] { exePath });
        }
    }
}
