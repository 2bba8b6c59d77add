/*
 * xUnit tests of the options pages' INI round trip, each building Options on the default hardware
 * description. OK must write every graphics and audio key and keep sections the pages don't own. A
 * second form opened on the saved path must show the first form's choices, and unusable or absent
 * keys must leave choices as they were. Hardware below shader 2.0 must raise exactly one dialog.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace SeltaLia.Tests
{
    /// <summary>Both pages saved to, and loaded from, the INI file that the example names.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// The exact key set expected in [Graphics] after OK; both sides are sorted, so file order
        /// doesn't matter, but any extra or missing key fails.
        /// </summary>
        static readonly string[] s_graphicsKeys =
        {
            "AdapterOrdinal", "RenderDevice", "AdapterFormat", "HorizontalResolution", "VerticalResolution", "BackBufferFormat",
            "DepthStencilFormat", "AntiAliasingLevel", "MultisampleType", "MultisampleQuality", "GraphicQuality", "ShadowQuality",
            "ReflectionQuality", "TrackQuality", "TextureQuality", "ShaderQuality", "DrawDistanceQuality", "ParticleQuality",
            "RearViewMirrorQuality", "MudQuality", "VSync", "ShaderVersion", "RunWindowed", "RefreshRate",
        };

        [Fact]
        public void OkSavesEveryKeyWithCustomChoicesAsMinusOneAndKeepsTheRestOfTheFile()
        {
            using (Options options = new Options(Options.DefaultHardware()))
            {
                // Written after the form loaded the empty temp file, so the pages keep their
                // loaded state while the file gains a [Launcher] section that OK must leave in
                // place.
                File.WriteAllText(options.IniPath, "[Launcher]\nLastRun=yesterday\n");
                options.Check("m_customGraphicalQualityCheckBox", true);
                options.Check("m_customAACheckBox", true);
                options.Ok();

                Assert.Equal(s_graphicsKeys.OrderBy(key => key), options.Section("Graphics").Keys.OrderBy(key => key));
                // With the custom quality and custom anti-aliasing boxes ticked, these two keys
                // are expected to be saved as -1 rather than as a level.
                Assert.Equal("-1", options.Section("Graphics")["GraphicQuality"]);
                Assert.Equal("-1", options.Section("Graphics")["AntiAliasingLevel"]);
                // Compared sorted, so exactly these three audio keys must be present.
                Assert.Equal(new[] { "DriverGUID", "Quality", "SoftwareEmulation" }, options.Section("Audio").Keys.OrderBy(key => key));
                Assert.Equal("yesterday", options.Section("Launcher")["LastRun"]);
            }
        }

        [Fact]
        public void APageLoadedFromTheSavedFileShowsTheSameChoices()
        {
            string[] comboBoxes = { "m_resolutionComboBox", "m_refreshRateComboBox", "m_backBufferFormatComboBox", "m_depthStencilFormatComboBox",
                                    "m_antiAliasingLevelComboBox", "m_multiSampleTypeComboBox", "m_multisampleQualityComboBox", "m_shaderLevelComboBox" };
            string[] trackBars = { "m_shadowTrackBar", "m_reflectionsTrackBar", "m_mudTrackBar" };
            string[] checkBoxes = { "m_customGraphicalQualityCheckBox", "m_vsyncCheckBox", "m_customAACheckBox", "m_runWindowedCheckBox" };
            using (Options saved = new Options(Options.DefaultHardware()))
            {
                saved.Choose("m_resolutionComboBox", "800 x 600");
                saved.Choose("m_refreshRateComboBox", "85 Hz");
                saved.Choose("m_backBufferFormatComboBox", "X8R8G8B8");
                saved.Choose("m_depthStencilFormatComboBox", "D16");
                saved.Choose("m_antiAliasingLevelComboBox", "16X CSAA");
                saved.Slide("m_graphicalQualityTrackBar", 3);
                saved.Choose("m_shaderLevelComboBox", "3.0");
                saved.Slide("m_shadowTrackBar", 0);
                saved.Check("m_vsyncCheckBox", true);
                saved.Ok();

                // The second form reads the file the first one wrote, on the same hardware
                // description, so any difference can only come from saving or loading.
                using (Options loaded = new Options(Options.DefaultHardware(), saved.IniPath))
                {
                    // Compares control by control against the saved form instead of fixed texts,
                    // so the boxes left unchanged pass with whatever they defaulted to.
                    Assert.Equal(comboBoxes.Select(saved.Selected), comboBoxes.Select(loaded.Selected));
                    Assert.Equal(trackBars.Select(saved.Position), trackBars.Select(loaded.Position));
                    Assert.Equal(checkBoxes.Select(box => saved.Part<CheckBox>(box).Checked), checkBoxes.Select(box => loaded.Part<CheckBox>(box).Checked));
                }
            }
        }

        [Fact]
        public void MissingOrUnreadableKeysKeepTheCurrentChoices()
        {
            // Passed to Options as iniPath, so Dispose deletes this temp file.
            string iniPath = Path.GetTempFileName();
            // The asserts expect GraphicQuality=3 to be applied, and every other key here,
            // including the numeric AdapterOrdinal=1, to leave its control unchanged; Quality=loud
            // is the only audio key.
            File.WriteAllText(iniPath, "[Graphics]\nAdapterOrdinal=1\nRenderDevice=Warp\nAdapterFormat=Purple\nHorizontalResolution=wide\nVerticalResolution=tall\n" +
                                       "ShadowQuality=lots\nGraphicQuality=3\n[Audio]\nQuality=loud\n");
            using (Options options = new Options(Options.DefaultHardware(), iniPath))
            {
                Assert.Equal("NVIDIA GeForce 8800 GT", options.Selected("m_displayAdapterComboBox"));
                Assert.Equal("Hardware", options.Selected("m_renderDeviceComboBox"));
                Assert.Equal("X8R8G8B8", options.Selected("m_adapterFormatComboBox"));
                Assert.Equal("640 x 480", options.Selected("m_resolutionComboBox"));
                Assert.Equal(3, options.Position("m_graphicalQualityTrackBar"));
                Assert.Equal(2, options.Position("m_shadowTrackBar"));
                Assert.Equal(2, options.Position("m_audioQualityTrackBar"));
            }
        }

        [Fact]
        public void HardwareBelowShader2IsReportedWhenThePageLoads()
        {
            XElement hardware = Options.DefaultHardware();
            // Element returns only the first adapter, so only that adapter reports vertex shader
            // 1.1.
            hardware.Element("adapter").SetAttributeValue("vertexShader", "1.1");
            using (Options options = new Options(hardware))
            {
                // Exactly one dialog, in caption|text form, is expected while the form is built,
                // and the shader list then offers only the card's own version.
                Assert.Equal(new[] { "Options|This graphics card has vertex shader 1.1; the game needs shader 2.0 or later." }, options.Dialogs);
                Assert.Equal(new[] { "1.1" }, options.Items("m_shaderLevelComboBox"));
            }
        }
    }
}
