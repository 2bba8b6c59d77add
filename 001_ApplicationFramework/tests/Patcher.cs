using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using ApplicationFramework.Tests;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ObsaRo.Tests
{
    /// <summary>
    /// A temporary registry, installation and patch folder, and runs of ObsaRo's Main in a fresh
    /// AppDomain (its state is static) with its dialogs answered as a user would.
    /// </summary>
    public sealed class Patcher : IDisposable
    {
        public static readonly string OutputDir = AppDomain.CurrentDomain.BaseDirectory;

        public readonly string Root = Path.Combine(Path.GetTempPath(), "obsaro-" + Guid.NewGuid().ToString("N"));
        public string PatchDir { get { return Path.Combine(Root, "patch"); } }
        public string GameDir { get { return Path.Combine(Root, "game") + "/"; } }
        /// <summary>What the program and the native stand-ins wrote to standard output in the last run.</summary>
        public string Output;

        /// <summary>The patch folder holds no string table: ObsaRo reads it beside ObsaRo.exe.</summary>
        public Patcher()
        {
            Directory.CreateDirectory(PatchDir);
        }

        /// <summary>
        /// Writes what the game's installer leaves under HKLM\SOFTWARE\DORBETOR\key; installdir
        /// ends with a backslash as a Windows installer's does, unless separator says otherwise.
        /// </summary>
        public void Install(string key, string language, string sku, bool withInstallDir = true, string separator = "\\")
        {
            string keyDir = Path.Combine(Root, "registry", "LocalMachine", "software", "dorbetor", key.ToLowerInvariant());
            Directory.CreateDirectory(keyDir);
            Directory.CreateDirectory(GameDir);
            File.WriteAllText(GameDir + key + ".exe", "game");
            new XElement("values", Value("language", language), Value("sku", sku),
                         withInstallDir ? Value("installdir", GameDir.TrimEnd('/') + separator) : null).Save(Path.Combine(keyDir, "values.xml"));
        }

        static XElement Value(string name, string value)
        {
            return new XElement("value", new XAttribute("name", name), new XAttribute("type", "string"), value);
        }

        /// <summary>Puts a file into the patch folder; the path is written with backslashes as in a manifest.</summary>
        public void AddFile(string manifestPath, string text)
        {
            string path = Path.Combine(PatchDir, manifestPath.Replace('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public void Manifest(string edition, params string[] lines)
        {
            File.WriteAllText(Path.Combine(PatchDir, "Manifest." + edition + ".txt"), string.Join("\n", lines));
        }

        /// <summary>The translation of a key in ObsaRo.lang_raw.</summary>
        public static string Text(string language, string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(OutputDir, "ObsaRo.lang_raw"));
            return doc.SelectSingleNode(string.Format("//stringresource[@resourceid='{0}']/translatedstring[@language='{1}']/*/*/@value", key, language)).Value;
        }

        /// <summary>
        /// Runs Main under the culture (as LANG would set it), answering its dialogs in turn with
        /// answers (then OK), and returns each dialog as "caption|text".
        /// </summary>
        public string[] Run(string culture, params DialogResult[] answers)
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            ProgramPath.Set(Path.Combine(OutputDir, "ObsaRo.exe"));
            Environment.CurrentDirectory = PatchDir;
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = OutputDir;
            AppDomain domain = AppDomain.CreateDomain("ObsaRo", null, setup);
            string outputFile = Path.Combine(Root, "stdout.txt");
            int savedStdout = dup(1);
            int file = open(outputFile, 577 /* O_WRONLY | O_CREAT | O_TRUNC */, 420);
            dup2(file, 1);
            try
            {
                PatcherDomain patcherDomain = (PatcherDomain)domain.CreateInstanceAndUnwrap(typeof(PatcherDomain).Assembly.FullName, typeof(PatcherDomain).FullName);
                return patcherDomain.Run(Path.Combine(OutputDir, "ObsaRo.exe"), culture, answers);
            }
            finally
            {
                AppDomain.Unload(domain);
                dup2(savedStdout, 1);
                close(file);
                close(savedStdout);
                Output = File.ReadAllText(outputFile);
                Environment.CurrentDirectory = OutputDir;
            }
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int open(string path, int flags, int mode);
        [DllImport("libc")] static extern int close(int fd);

        public void Dispose()
        {
            foreach (string file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(Root, true);
        }
    }

    /// <summary>Lives in the run's AppDomain, where it runs ObsaRo's Main.</summary>
    public sealed class PatcherDomain : MarshalByRefObject
    {
        public string[] Run(string exePath, string culture, DialogResult[] answers)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            string[] dialogs = DialogAnswerer.Answer(delegate { AppDomain.CurrentDomain.ExecuteAssembly(exePath); }, answers);
            Console.Out.Flush();
            // Main holds its single-instance mutex for the life of the process, which here goes on
            // to the next run: let it go as the end of the process would. (When a test held it
            // first, on this same thread, this lets that hold go.)
            Mutex running = (Mutex)Assembly.LoadFrom(exePath).GetType("ApplicationFramework.Helpers.RuntimeHelper")
                                           .GetField("s_sync", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (running != null)
            {
                running.ReleaseMutex();
                running.Close();
            }
            return dialogs;
        }
    }
}
