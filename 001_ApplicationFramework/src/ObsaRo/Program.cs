/*
 * Patches an installed game. It finds the game's registry key and chooses the message language and
 * the edition from registry values. It then copies and deletes the files listed in an
 * edition-specific manifest under the install directory, and passes the game executable's GUID to
 * native helper libraries. Main runs the steps in order. Each helper returns false once it has set
 * the shared g_bExit flag, which blocks the later steps. Main points g_registryManager at
 * whichever key held a language value, and every later step reads from it. g_eSKU, set by
 * DetermineSKU, selects both the manifest file and the edition-specific lines inside it.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.Globalization;
using System.Threading;


using ApplicationFramework.Helpers;

namespace ObsaRo
{
    static class Program
    {
        // Handle to internet explorer
        [System.Runtime.InteropServices.DllImport("GameuxInstallHelper.dll")]
        extern static int RetrieveGUIDForApplication(string gdfBinPath, out System.Guid instanceGuid);

        /// <summary>
        /// Main calls these three in order: InitialiseIExplore first, UpdateIExploreInstance only
        /// when it returned true, and ShutdownIExplore after that within the same branch.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IExploreQuery.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        extern static bool InitialiseIExplore();

        [System.Runtime.InteropServices.DllImport("IExploreQuery.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        extern static bool UpdateIExploreInstance(System.Guid guidInstance);
        
        [System.Runtime.InteropServices.DllImport("IExploreQuery.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        extern static void ShutdownIExplore();

        /// <summary>
        /// Through ToString, the member names form the manifest file name
        /// "Manifest.&lt;name&gt;.txt" and the "SKU\&lt;name&gt;\" line prefix. Renaming a member
        /// changes which files are used. Invalid only marks that DetermineSKU found no match.
        /// </summary>
        private enum eSKU
        {
			Invalid  = -1,
            EFIGS    = 0,
            Revo     = 1,
            Russian  = 2,
            Czech    = 3,
            Polish   = 4,
        }

        // Store control reg keys
        static RegistryManager g_registryManager = null;
        /// <summary>
        /// Main sets this to the English name of the thread culture's neutral language, e.g.
        /// "English". It is read only as the fallback language value in LocaliseApplication.
        /// </summary>
        static string g_defaultLanguageName = "";
        /// <summary>
        /// True only when the Revo registry key held a non-empty language value.
        /// </summary>
        static bool g_bRevoSKU   = false;
        /// <summary>
        /// Shared failure flag that is never cleared. Once it is set, every later helper returns
        /// false.
        /// </summary>
        static bool g_bExit      = false;
        static eSKU g_eSKU       = eSKU.Invalid;
        /// <summary>
        /// The manifest split into lines, including the empty entries that line breaks produce.
        /// </summary>
        static string[] g_sFileManifest     = null;

        /// <summary>
        /// Main replaces this with translated text plus a version and company suffix before the
        /// first dialog.
        /// </summary>
        static string g_sAppTitle = "DORBETOR Rally Patcher";

        const int Success = 0;

        [STAThread]
        static void Main(string[] args)
        {
            // When the runtime check fails, Main returns without showing any dialog.
            if (ApplicationFramework.Helpers.RuntimeHelper.InitialiseRuntime(true))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                if (Thread.CurrentThread.CurrentCulture.IsNeutralCulture)
                {
                    g_defaultLanguageName = Thread.CurrentThread.CurrentCulture.EnglishName;
                }
                else
                {
                    g_defaultLanguageName = Thread.CurrentThread.CurrentCulture.Parent.EnglishName;
                }
                // RemapStrings still uses the thread culture's language here. LocaliseApplication
                // later sets CultureName, and strings fetched after that come from the registry
                // language.
                g_sAppTitle = Helpers.RemapStrings.Instance.RemapString("OBSARO");

                // Check we have dorbetor rally installed - we need some keys
                g_registryManager = new RegistryManager("SOFTWARE\\DORBETOR\\DORBETOR Rally");
                g_registryManager.RegistryType = RegistryType.LocalMachine;
                string language = g_registryManager.LoadRawKey<string>("language", "");
                // An empty language value means no game under this key, so the Revo key is tried
                // next. That manager stays in g_registryManager for every later read.
                if (language == null || language.Length == 0)
                {
                    g_registryManager = new RegistryManager("SOFTWARE\\DORBETOR\\DORBETOR Rally Revo");
                    g_registryManager.RegistryType = RegistryType.LocalMachine;
                    language = g_registryManager.LoadRawKey<string>("language", "");
                    g_bRevoSKU = (language.Length > 0);

                    g_sAppTitle = Helpers.RemapStrings.Instance.RemapString("SEGARALLYREVOPATCHER");

                    if (!g_bRevoSKU)
                    {
                        Console.WriteLine("FAIL : No Rally, no revo installed");
                        MessageBox.Show(Helpers.RemapStrings.Instance.RemapString("NO_INSTALLATION"), g_sAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        // The RUN_INSTALLER prompt below still appears, but g_bExit makes its
                        // answer irrelevant.
                        g_bExit = true;
                    }
                }

                g_sAppTitle += " v" + Application.ProductVersion.Replace(", ", ".");
                g_sAppTitle += " - " + Application.CompanyName;

                DialogResult result = MessageBox.Show(Helpers.RemapStrings.Instance.RemapString("RUN_INSTALLER"), g_sAppTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (!g_bExit && result == DialogResult.OK)
                {
                    // With short-circuit evaluation, DetermineSKU runs only once the language has
                    // been mapped. Both must run before CopyFileManifest, which reads g_eSKU.
                    if (LocaliseApplication() && DetermineSKU())
                    {
                        if (CopyFileManifest())
                        {
                            // Register the racer with the IExplore post back, this is for windows live 
                            if (InitialiseIExplore())
                            {
                                // Update the game stats
                                string installPath = g_registryManager.LoadRawKey<string>("installdir", "");
                                // An empty installdir skips the GUID lookup, but ShutdownIExplore
                                // below still runs.
                                if (installPath.Length > 0)
                                {
                                    // Only the Revo edition, selected by sku "USA", uses the Revo
                                    // executable. Example: installdir "C:\Rally" gives
                                    // "C:\Rally\DORBETOR Rally.exe".
                                    string gameExe = (g_eSKU == eSKU.Revo) ? "DORBETOR Rally Revo.exe" : "DORBETOR Rally.exe";
                                    installPath += "\\";
                                    installPath += gameExe;
                                    System.Guid instanceGuid;
                                    if (RetrieveGUIDForApplication(installPath, out instanceGuid) == Success)
                                    {
                                        UpdateIExploreInstance(instanceGuid);
                                    }
                                }

                                ShutdownIExplore();
                            }

                            // Shown whether or not the GUID registration happened.
                            MessageBox.Show(Helpers.RemapStrings.Instance.RemapString("INSTALL_COMPLETE"), g_sAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // If the manifest could not be opened, PATCH_INVALID has already been
                            // shown, so the user sees both messages.
                            Console.WriteLine("FAIL : Can't copy the manifest for {0}", g_eSKU.ToString());
                            MessageBox.Show(Helpers.RemapStrings.Instance.RemapString("COPY_FAILED"), g_sAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                }
            }
        }

        // Localise the application
        private static bool LocaliseApplication()
        {
            // Get the language setting
            string language = g_registryManager.LoadRawKey<string>("language", g_defaultLanguageName);
            // Names are compared upper-cased, so "english" and "English" both give "en". An
            // unlisted name such as "Dutch" ends the patch.
            language = language.ToUpper();
            if (language == "ENGLISH")
            {
                // Setting CultureName drops the cached table, so later RemapString calls use this
                // language.
                Helpers.RemapStrings.CultureName = "en";
            }
            else if (language == "FRENCH")
            {
                Helpers.RemapStrings.CultureName = "fr";
            }
            else if (language == "ITALIAN")
            {
                Helpers.RemapStrings.CultureName = "it";
            }
            else if (language == "GERMAN")
            {
                Helpers.RemapStrings.CultureName = "de";
            }
            else if (language == "SPANISH")
            {
                Helpers.RemapStrings.CultureName = "es";
            }
            else if (language == "RUSSIAN")
            {
                Helpers.RemapStrings.CultureName = "ru";
            }
            else if (language == "CZECH")
            {
                Helpers.RemapStrings.CultureName = "cs";
            }
            else if (language == "POLISH")
            {
                Helpers.RemapStrings.CultureName = "pl";
            }
            else
            {
                Console.WriteLine("FAIL : Couldn't locate the language reg key");
                // CultureName was not changed, so this message comes from the table loaded at
                // startup.
                MessageBox.Show(Helpers.RemapStrings.Instance.RemapString("NO_INSTALLATION"), g_sAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                g_bExit = true;
            }

            return !g_bExit;
        }

        /// <summary>
        /// Maps the registry "sku" value to an edition. An empty or unknown value leaves g_eSKU at
        /// Invalid and stops the patch.
        /// </summary>
        private static bool DetermineSKU()
        {
             // Get the sku setting
            string sku = g_registryManager.LoadRawKey<string>("sku", "");
            sku = sku.ToUpper();
            // Example: sku "Europe" becomes "EUROPE", which selects EFIGS, so "Manifest.EFIGS.txt"
            // is read later.
            switch (sku)
            {
                case "USA":         g_eSKU = eSKU.Revo;      break;
                case "EUROPE":      g_eSKU = eSKU.EFIGS;     break;
                case "CZECH":       g_eSKU = eSKU.Czech;     break;
                case "POLISH":      g_eSKU = eSKU.Polish;    break;
                case "RUSSIA":      g_eSKU = eSKU.Russian;   break;
                default:
                {
                    Console.WriteLine("FAIL : Couldn't locate the sku reg key");
                    MessageBox.Show(Helpers.RemapStrings.Instance.RemapString("NO_INSTALLATION"), g_sAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    g_eSKU = eSKU.Invalid;
                    g_bExit = true;
                }
                break;
            }

            return !g_bExit;
        }

        // Copy the file manifest
        private static bool CopyFileManifest()
        {
            try
            {
                // The path is relative to the current working directory, not the executable's.
                // Failing to open the file lands in the outer catch.
                TextReader reader = new StreamReader(string.Format("Manifest.{0}.txt", g_eSKU.ToString()));
                if (reader != null)
                {
                    string manifestData = reader.ReadToEnd();
                    reader.Close();
                    // Each "\r\n" leaves an empty entry between the two characters. These, and any
                    // one-character lines, are skipped by the length check below.
                    g_sFileManifest = manifestData.Split('\r', '\n');
                    string installPath = g_registryManager.LoadRawKey<string>("installdir", "");
                    if (installPath.Length > 0)
                    {
                        // A trailing separator is needed because target paths are built by plain
                        // concatenation.
                        if (!installPath.EndsWith("\\"))
                        {
                            installPath += "\\";
                        }
                        try
                        {
                            string dstFile;
                            for (int i = 0; i < g_sFileManifest.Length; i++)
                            {
                                // Three line forms: "SKU\<edition>\path" copies an
                                // edition-specific file to path, "-path" deletes path, and
                                // anything else copies to the same relative path. The target is
                                // built by plain concatenation onto installdir, which ends with a
                                // separator by now.
                                string skuString = "SKU\\" + g_eSKU.ToString() + "\\";
                                // Example with Czech: "SKU\Czech\data\a.bin" targets installdir +
                                // "data\a.bin". The source stays the whole line, read relative to
                                // the working directory.
                                if (g_sFileManifest[i].StartsWith(skuString))
                                {
                                    dstFile = installPath + g_sFileManifest[i].Substring(skuString.Length);
                                }
                                else if (g_sFileManifest[i].StartsWith("-"))
                                {
                                    // "-data\old.bin" targets installdir + "data\old.bin".
                                    dstFile = installPath + g_sFileManifest[i].Substring(1);
                                }
                                else
                                {
                                    dstFile = installPath + g_sFileManifest[i];
                                }

                                // If required create the path
                                if ( g_sFileManifest[i].Contains("\\") )
                                {
                                    // Runs only when the manifest line contains a backslash,
                                    // delete lines included. "C:\Game\data\a.bin" splits into four
                                    // parts, and all but the last rebuild "C:\Game\data\".
                                    // CreateDirectory also creates any missing parent folders.
                                    string[] sPath = dstFile.Split('\\');
                                    string sPathCreation = "";
                                    for(int j = 0; j < sPath.Length - 1; ++j)
                                    {
                                        sPathCreation += sPath[j];
                                        sPathCreation += "\\";
                                    }

                                    if (!Directory.Exists(sPathCreation))
                                    {
                                        Directory.CreateDirectory(sPathCreation);
                                    }
                                }

                                // Copy the file
                                if (g_sFileManifest[i].Length >= 2)
                                {
                                    if (g_sFileManifest[i].StartsWith("-"))
                                    {
                                        if (File.Exists(dstFile))
                                        {
                                            // A read-only file can't be deleted.
                                            File.SetAttributes(dstFile, FileAttributes.Normal);
                                        }
                                        // File.Delete does not throw when the file is absent, so a
                                        // delete line for a file already gone is not an error.
                                        File.Delete(dstFile);
                                    }
                                    else
                                    {
                                        if (File.Exists(dstFile))
                                        {
                                            // A read-only target left by an earlier run would make
                                            // the overwrite fail, so its attribute is cleared
                                            // first.
                                            File.SetAttributes(dstFile, FileAttributes.Normal);
                                        }
                                        File.Copy(g_sFileManifest[i], dstFile, true);
                                        // Marking the copy read-only is why the next run must
                                        // clear the attribute before overwriting it.
                                        File.SetAttributes(dstFile, FileAttributes.ReadOnly);
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // The loop stops at the failing line, and files already copied or
                            // deleted stay changed. No message is shown here; Main shows
                            // COPY_FAILED.
                            Console.WriteLine("FAIL : Exception during a file copy");
                            g_bExit = true;
                        }
                    }
                    else
                    {
                        Console.WriteLine("FAIL : Couldn't find the installation directory");
                        // No dialog is shown here; the false return leads Main to show
                        // COPY_FAILED.
                        g_bExit = true;
                    }
                }
            }
            catch
            {
                // Also reached by any other exception outside the inner try, such as one thrown
                // while reading installdir.
                Console.WriteLine("FAIL : No manifest file for {0}", g_eSKU.ToString());
                MessageBox.Show(Helpers.RemapStrings.Instance.RemapString("PATCH_INVALID"), g_sAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                g_bExit = true;
            }

            return !g_bExit;
        }
    }
}
