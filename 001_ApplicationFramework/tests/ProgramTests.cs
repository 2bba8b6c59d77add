/*
 * Tests the patcher end to end: each test builds a temporary registry, installation and patch
 * folder with Patcher, runs the program's Main, and checks the dialogs, the game folder and what
 * was written to standard output. A run returns its dialogs in order as "caption|text", so the
 * helpers below build expected strings in that shape from the translations the program ships with.
 * The dialogs are answered OK unless a test passes other answers, so a test that ends early shows
 * fewer dialogs. The tests read the program's files from the test output folder and cannot run in
 * parallel.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ObsaRo.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Builds a dialog in the same "caption|text" form the answerer records, taking the text
        /// from the shipped translation for that language.
        /// </summary>
        static string Dialog(string caption, string language, string key)
        {
            return caption + "|" + Patcher.Text(language, key);
        }

        /// <summary>The caption of the dialogs after the first: the name in LANG's language, the version and the company.</summary>
        static string Title(string language, string nameKey = "OBSARO")
        {
            // The first dialog of a run is captioned with this too, except when no installation is
            // found, where the caption is the name alone.
            return Patcher.Text(language, nameKey) + " v1.0.0 - DORBETOR";
        }

        static bool IsReadOnly(string path)
        {
            // Masks out only the ReadOnly bit, since a copied file can carry other attributes as
            // well.
            return (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
        }

        [Fact]
        public void ASecondInstanceOnlySaysThePatcherIsRunning()
        {
            // Taking this mutex on the test thread makes the run the second instance; the run's
            // domain releases its own handle afterwards, which also lets this one go.
            using (Patcher patcher = new Patcher())
            using (new Mutex(true, "ObsaRo_USER" + Environment.UserName))
            {
                patcher.Install("DORBETOR Rally", "English", "Europe");
                patcher.AddFile("a.txt", "new");
                patcher.Manifest("EFIGS", "a.txt");

                // The refusal comes before any caption is set, so its caption is empty, and it is
                // the only dialog shown.
                Assert.Equal(new[] { Dialog("", "en", "PATCHISRUNNING") }, patcher.Run("en-US"));
                Assert.False(File.Exists(patcher.GameDir + "a.txt"));
            }
        }

        /// <summary>
        /// Only the Revo key is installed, so the standard key lookup has to fall back to it; its
        /// name key and the Revo manifest follow from that.
        /// </summary>
        [Fact]
        public void TheRevoKeyIsUsedWhenTheStandardOneIsMissing()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally Revo", "English", "USA");
                patcher.AddFile("revo.txt", "new");
                patcher.Manifest("Revo", "revo.txt");

                Assert.Equal(new[] { Dialog(Title("en", "SEGARALLYREVOPATCHER"), "en", "RUN_INSTALLER"), Dialog(Title("en", "SEGARALLYREVOPATCHER"), "en", "INSTALL_COMPLETE") },
                             patcher.Run("en-US"));
                Assert.Equal("new", File.ReadAllText(patcher.GameDir + "revo.txt"));
            }
        }

        [Fact]
        public void WithoutAnInstallationNothingIsPatchedEvenAfterOk()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.AddFile("a.txt", "new");
                patcher.Manifest("EFIGS", "a.txt");

                // With no key at all, the first dialog reports that no installation exists and
                // still leads to the installer question; answering OK to both must not copy or
                // register anything.
                Assert.Equal(new[] { Dialog(Patcher.Text("en", "SEGARALLYREVOPATCHER"), "en", "NO_INSTALLATION"), Dialog(Title("en", "SEGARALLYREVOPATCHER"), "en", "RUN_INSTALLER") },
                             patcher.Run("en-US", DialogResult.OK, DialogResult.OK));
                Assert.DoesNotContain("IExploreQuery", patcher.Output);
            }
        }

        [Fact]
        public void CancelAtTheFirstQuestionPatchesNothing()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", "Europe");
                patcher.AddFile("a.txt", "new");
                patcher.Manifest("EFIGS", "a.txt");

                // Cancel on the first question ends the run: no second dialog, no copy and no
                // registration lines in the output.
                Assert.Equal(new[] { Dialog(Title("en"), "en", "RUN_INSTALLER") }, patcher.Run("en-US", DialogResult.Cancel));
                Assert.False(File.Exists(patcher.GameDir + "a.txt"));
                Assert.DoesNotContain("IExploreQuery", patcher.Output);
            }
        }

        /// <summary>
        /// The language names differ in case on purpose, so the match must ignore case. The first
        /// question uses the culture the run sets, here Italian; only the completion message
        /// switches to the installation's language.
        /// </summary>
        [Theory]
        [InlineData("English", "en")]
        [InlineData("french", "fr")]
        [InlineData("ITALIAN", "it")]
        [InlineData("German", "de")]
        [InlineData("Spanish", "es")]
        [InlineData("Russian", "ru")]
        [InlineData("Czech", "cs")]
        [InlineData("Polish", "pl")]
        public void MessagesAfterTheFirstQuestionComeInTheInstallationsLanguage(string language, string code)
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", language, "Europe");
                patcher.AddFile("a.txt", "new");
                patcher.Manifest("EFIGS", "a.txt");

                Assert.Equal(new[] { Dialog(Title("it"), "it", "RUN_INSTALLER"), Dialog(Title("it"), code, "INSTALL_COMPLETE") },
                             patcher.Run("it-IT"));
            }
        }

        [Fact]
        public void AnUnknownLanguageIsReportedAndNothingIsPatched()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "Klingon", "Europe");
                patcher.AddFile("a.txt", "new");
                patcher.Manifest("EFIGS", "a.txt");

                // An unrecognised language shows up only after the question, as a no-installation
                // message in the culture's language.
                Assert.Equal(new[] { Dialog(Title("de"), "de", "RUN_INSTALLER"), Dialog(Title("de"), "de", "NO_INSTALLATION") },
                             patcher.Run("de-DE"));
                Assert.False(File.Exists(patcher.GameDir + "a.txt"));
            }
        }

        /// <summary>
        /// Each SKU, matched without regard to case, picks one manifest; only that edition's file
        /// is put in place.
        /// </summary>
        [Theory]
        [InlineData("USA", "Revo")]
        [InlineData("europe", "EFIGS")]
        [InlineData("CZECH", "Czech")]
        [InlineData("Polish", "Polish")]
        [InlineData("RUSSIA", "Russian")]
        public void TheSkuChoosesTheManifest(string sku, string edition)
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", sku);
                patcher.AddFile(edition + ".txt", edition);
                patcher.Manifest(edition, edition + ".txt");

                // Index 1 is the second dialog, the one that follows the installer question.
                Assert.Equal(Dialog(Title("en"), "en", "INSTALL_COMPLETE"), patcher.Run("en-US")[1]);
                Assert.Equal(edition, File.ReadAllText(patcher.GameDir + edition + ".txt"));
            }
        }

        [Fact]
        public void AnUnknownSkuIsReportedAndNothingIsPatched()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", "Mars");

                Assert.Equal(new[] { Dialog(Title("en"), "en", "RUN_INSTALLER"), Dialog(Title("en"), "en", "NO_INSTALLATION") },
                             patcher.Run("en-US"));
            }
        }

        /// <summary>
        /// One manifest covers every line form: a plain path copies, a path under SKU\EFIGS\ is
        /// copied with that prefix dropped, a leading '-' deletes from the game folder, and an
        /// empty line is skipped.
        /// </summary>
        [Fact]
        public void TheManifestCopiesDeletesAndPlacesEditionFiles()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", "Europe");
                File.WriteAllText(patcher.GameDir + "old.txt", "old");
                patcher.AddFile("readme.txt", "first");
                patcher.AddFile("data\\tracks\\forest.trk", "forest");
                patcher.AddFile("SKU\\EFIGS\\data\\intro.txt", "efigs");
                patcher.AddFile("SKU\\EFIGS\\credits.txt", "credits");
                patcher.Manifest("EFIGS", "readme.txt", "data\\tracks\\forest.trk", "SKU\\EFIGS\\data\\intro.txt", "SKU\\EFIGS\\credits.txt", "-old.txt", "");

                patcher.Run("en-US");
                Assert.False(File.Exists(patcher.GameDir + "old.txt"));
                Assert.Equal("forest", File.ReadAllText(patcher.GameDir + "data/tracks/forest.trk"));
                Assert.Equal("efigs", File.ReadAllText(patcher.GameDir + "data/intro.txt"));
                Assert.Equal("credits", File.ReadAllText(patcher.GameDir + "credits.txt"));
                // Copied files end up read-only, so the second run below also shows that a
                // read-only target can be overwritten and, in the third run, deleted.
                Assert.True(IsReadOnly(patcher.GameDir + "readme.txt"));

                patcher.AddFile("readme.txt", "second");
                Assert.Equal(Dialog(Title("en"), "en", "INSTALL_COMPLETE"), patcher.Run("en-US")[1]);
                Assert.Equal("second", File.ReadAllText(patcher.GameDir + "readme.txt"));
                Assert.True(IsReadOnly(patcher.GameDir + "readme.txt"));

                patcher.Manifest("EFIGS", "-readme.txt");
                Assert.Equal(Dialog(Title("en"), "en", "INSTALL_COMPLETE"), patcher.Run("en-US")[1]);
                Assert.False(File.Exists(patcher.GameDir + "readme.txt"));
            }
        }

        [Fact]
        public void AManifestWithWindowsLineEndingsPatchesInsideAnInstallDirWithoutTrailingSeparator()
        {
            using (Patcher patcher = new Patcher())
            {
                // An empty separator leaves installdir with no trailing separator, so the program
                // has to add one itself before joining paths.
                patcher.Install("DORBETOR Rally", "English", "Europe", true, "");
                patcher.AddFile("readme.txt", "new");
                patcher.AddFile("data\\intro.txt", "intro");
                // Written directly to get CRLF line ends, which Manifest (joining with \n) cannot
                // produce; the program must trim the \r off each path.
                File.WriteAllText(Path.Combine(patcher.PatchDir, "Manifest.EFIGS.txt"), "readme.txt\r\ndata\\intro.txt\r\n");

                Assert.Equal(Dialog(Title("en"), "en", "INSTALL_COMPLETE"), patcher.Run("en-US")[1]);
                Assert.Equal("new", File.ReadAllText(patcher.GameDir + "readme.txt"));
                Assert.Equal("intro", File.ReadAllText(patcher.GameDir + "data/intro.txt"));
            }
        }

        [Fact]
        public void AMissingManifestIsAnInvalidPatch()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", "Europe");

                // A missing manifest gives two messages after the question: the patch is invalid,
                // and then the copy failed.
                Assert.Equal(new[] { Dialog(Title("en"), "en", "RUN_INSTALLER"), Dialog(Title("en"), "en", "PATCH_INVALID"),
                                     Dialog(Title("en"), "en", "COPY_FAILED") },
                             patcher.Run("en-US"));
            }
        }

        [Fact]
        public void AMissingFileStopsThePatchAndKeepsWhatWasDone()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", "Europe");
                patcher.AddFile("first.txt", "first");
                patcher.AddFile("last.txt", "last");
                // Copying stops at the first missing file: first.txt stays copied, last.txt is
                // never reached, and no registration follows.
                patcher.Manifest("EFIGS", "first.txt", "missing.txt", "last.txt");

                Assert.Equal(new[] { Dialog(Title("en"), "en", "RUN_INSTALLER"), Dialog(Title("en"), "en", "COPY_FAILED") },
                             patcher.Run("en-US"));
                Assert.True(File.Exists(patcher.GameDir + "first.txt"));
                Assert.False(File.Exists(patcher.GameDir + "last.txt"));
                Assert.DoesNotContain("IExploreQuery", patcher.Output);
            }
        }

        [Fact]
        public void WithoutAnInstallDirectoryTheCopyFails()
        {
            using (Patcher patcher = new Patcher())
            {
                // The key has language and SKU but no installdir value, which counts as a failed
                // copy rather than a missing installation.
                patcher.Install("DORBETOR Rally", "English", "Europe", false);
                patcher.AddFile("a.txt", "new");
                patcher.Manifest("EFIGS", "a.txt");

                Assert.Equal(new[] { Dialog(Title("en"), "en", "RUN_INSTALLER"), Dialog(Title("en"), "en", "COPY_FAILED") },
                             patcher.Run("en-US"));
            }
        }

        /// <summary>
        /// Registration goes through the executable that matches the edition: the standard one for
        /// Europe, the Revo one for USA. A Europe installation that holds only the Revo executable
        /// is not registered, yet the patch still completes.
        /// </summary>
        [Theory]
        [InlineData("Europe", "DORBETOR Rally.exe", true)]
        [InlineData("USA", "DORBETOR Rally Revo.exe", true)]
        [InlineData("Europe", "DORBETOR Rally Revo.exe", false)]
        public void ThePatchedGameIsRegisteredThroughItsEditionsExecutable(string sku, string installedExe, bool registered)
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", sku);
                File.Delete(patcher.GameDir + "DORBETOR Rally.exe");
                File.WriteAllText(patcher.GameDir + installedExe, "game");
                // A manifest with no lines copies nothing, so only the registration step differs
                // between the cases.
                patcher.Manifest(sku == "USA" ? "Revo" : "EFIGS");

                Assert.Equal(Dialog(Title("en"), "en", "INSTALL_COMPLETE"), patcher.Run("en-US")[1]);
                // Without Multiline, ^ matches only at the start of the output, so registration
                // has to be the first line written.
                Match registration = Regex.Match(patcher.Output, "^IExploreQuery: registered game instance (.*)\n");
                Assert.Equal(registered, registration.Success && new Guid(registration.Groups[1].Value) != Guid.Empty);
                // The "\n" prefix lets this match when shutting down is the only line in the
                // output.
                Assert.EndsWith("\nIExploreQuery: shut down\n", "\n" + patcher.Output);
            }
        }
    }
}
