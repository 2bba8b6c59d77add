using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ObsaRo.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void PatchesTheStandardInstallation()
        {
            using (Patcher patcher = new Patcher())
            {
                patcher.Install("DORBETOR Rally", "English", "Europe");
                patcher.AddFile("data\\a.txt", "new");
                patcher.Manifest("EFIGS", "data\\a.txt");
                string[] dialogs = patcher.Run("en-GB");
                Assert.Equal(new[] { Patcher.Title + "|" + Patcher.Text("en", "RUN_INSTALLER"),
                                     Patcher.Title + "|" + Patcher.Text("en", "INSTALL_COMPLETE") }, dialogs);
                Assert.Equal("new", File.ReadAllText(patcher.GameDir + "data/a.txt"));
                Assert.Contains("registered game instance", patcher.Output);
            }
        }
    }
}
