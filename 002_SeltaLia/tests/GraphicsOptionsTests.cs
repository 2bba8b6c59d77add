/*
 * Checks the graphics page of the options dialog against a hardware XML description: the chained
 * lists from adapter down to anti-aliasing, windowed mode, the quality preset with its nine effect
 * bars, and the values OK writes to the Graphics section. Tests edit the XML from
 * Options.DefaultHardware before constructing Options, then drive the page with Choose, Slide and
 * Check and read it back with Items, Selected and Position. Message boxes shown meanwhile are
 * collected in Dialogs.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ApplicationFramework.Controls.LabelledControls;
using Xunit;

namespace SeltaLia.Tests
{
    public class GraphicsOptionsTests
    {
        /// <summary>
        /// Element returns only the first adapter; a test that adds a second one reaches it through
        /// ElementsAfterSelf.
        /// </summary>
        static XElement Adapter(XElement hardware)
        {
            return hardware.Element("adapter");
        }

        /// <summary>
        /// Every mode built here uses X8R8G8B8, so it is listed under that adapter format.
        /// </summary>
        static XElement Mode(int width, int height, int refreshRate)
        {
            return new XElement("mode", new XAttribute("width", width), new XAttribute("height", height),
                                new XAttribute("refreshRate", refreshRate), new XAttribute("format", "X8R8G8B8"));
        }

        /// <summary>
        /// The expected state at open: full screen at 640 x 480 and 60 Hz, no message box, and the
        /// effect bars at the positions of preset 2.
        /// </summary>
        [Fact]
        public void ThePageOpensOnFullScreen640x480WithEveryListFilled()
        {
            using (Options options = new Options(Options.DefaultHardware()))
            {
                Assert.Empty(options.Dialogs);
                Assert.Equal(new[] { "NVIDIA GeForce 8800 GT" }, options.Items("m_displayAdapterComboBox"));
                Assert.Equal(new[] { "Hardware" }, options.Items("m_renderDeviceComboBox"));
                Assert.Equal(new[] { "X8R8G8B8", "R5G6B5" }, options.Items("m_adapterFormatComboBox"));
                Assert.Equal(new[] { "640 x 480", "800 x 600", "1024 x 768", "1280 x 1024" }, options.Items("m_resolutionComboBox"));
                Assert.Equal("640 x 480", options.Selected("m_resolutionComboBox"));
                Assert.Equal(new[] { "60 Hz", "75 Hz" }, options.Items("m_refreshRateComboBox"));
                Assert.Equal("60 Hz", options.Selected("m_refreshRateComboBox"));
                Assert.Equal(new[] { "A8R8G8B8", "X8R8G8B8" }, options.Items("m_backBufferFormatComboBox"));
                Assert.Equal("A8R8G8B8", options.Selected("m_backBufferFormatComboBox"));
                Assert.Equal(new[] { "D16", "D24X8", "D24S8" }, options.Items("m_depthStencilFormatComboBox"));
                Assert.Equal("D24S8", options.Selected("m_depthStencilFormatComboBox"));
                Assert.Equal(new[] { "None", "2 samples", "4 samples", "8 samples" }, options.Items("m_multiSampleTypeComboBox"));
                Assert.Equal("Off", options.Selected("m_antiAliasingLevelComboBox"));
                Assert.Equal(new[] { "2.0", "3.0" }, options.Items("m_shaderLevelComboBox"));
                Assert.False(options.Part<CheckBox>("m_runWindowedCheckBox").Checked);
                Assert.Equal(2, options.Position("m_graphicalQualityTrackBar"));
                // The positions follow the order in EffectPositions; for example the track bar at
                // 2 is TrackQuality.Normal, the shader bar at 1 is ShaderQuality.Normal and the
                // mud bar at 1 is MudQuality.On.
                Assert.Equal(new[] { 1, 1, 2, 2, 1, 1, 2, 1, 1 }, EffectPositions(options));
            }
        }

        [Fact]
        public void WithoutA640x480ModeTheClosestFullScreenModeIsTaken()
        {
            XElement hardware = Options.DefaultHardware();
            Adapter(hardware).Elements("mode").Remove();
            // With the 640 x 480 mode gone, 720 x 480 is expected to win over 800 x 600; it
            // differs from 640 x 480 only in width, by 80 pixels, while 800 x 600 differs in both.
            Adapter(hardware).Add(Mode(800, 600, 60), Mode(720, 480, 60));
            using (Options options = new Options(hardware))
            {
                Assert.Equal("720 x 480", options.Selected("m_resolutionComboBox"));
            }
        }

        [Fact]
        public void WithoutAFullScreenModeTheErrorBoxShows()
        {
            XElement hardware = Options.DefaultHardware();
            // Removing every mode leaves no usable full screen setting, so only the error box is
            // expected.
            Adapter(hardware).Elements("mode").Remove();
            using (Options options = new Options(hardware))
            {
                // Each Dialogs entry is expected as the caption, a bar, then the message text.
                Assert.Equal(new[] { "Error|No graphics settings that this computer can use were found.\nCould not find any compatible Direct3D devices." },
                             options.Dialogs);
                // The page then ends the program: Application.Exit closes the next modal loop at once.
                Assert.Empty(ApplicationFramework.Tests.DialogAnswerer.Answer(delegate { MessageBox.Show("Still running?"); }));
            }
        }

        [Fact]
        public void EachChoiceRefillsTheChoicesAfterIt()
        {
            XElement hardware = Options.DefaultHardware();
            // The copied adapter gets its own description and keeps only modes at least 1024 wide,
            // so picking it should cut the resolution list to two entries.
            hardware.Add(new XElement(Adapter(hardware)));
            Adapter(hardware).ElementsAfterSelf("adapter").Single().SetAttributeValue("description", "ATI Radeon X1950");
            Adapter(hardware).ElementsAfterSelf("adapter").Single().Elements("mode").Where(mode => (int)mode.Attribute("width") < 1024).Remove();
            using (Options options = new Options(hardware))
            {
                options.Choose("m_displayAdapterComboBox", "ATI Radeon X1950");
                Assert.Equal(new[] { "1024 x 768", "1280 x 1024" }, options.Items("m_resolutionComboBox"));
                // After switching back, render device and adapter format are chosen again, and the
                // full list of four resolutions must return.
                options.Choose("m_displayAdapterComboBox", "NVIDIA GeForce 8800 GT");
                options.Choose("m_renderDeviceComboBox", "Hardware");
                options.Choose("m_adapterFormatComboBox", "X8R8G8B8");
                Assert.Equal(new[] { "640 x 480", "800 x 600", "1024 x 768", "1280 x 1024" }, options.Items("m_resolutionComboBox"));

                // At 800 x 600 the default hardware offers 60 and 85 Hz; 1024 x 768 has no 85 Hz,
                // so the rate is expected to fall back to 60 Hz.
                options.Choose("m_resolutionComboBox", "800 x 600");
                Assert.Equal(new[] { "60 Hz", "85 Hz" }, options.Items("m_refreshRateComboBox"));
                options.Choose("m_refreshRateComboBox", "85 Hz");
                options.Choose("m_resolutionComboBox", "1024 x 768");
                Assert.Equal(new[] { "60 Hz", "75 Hz" }, options.Items("m_refreshRateComboBox"));
                Assert.Equal("60 Hz", options.Selected("m_refreshRateComboBox"));
                options.Choose("m_refreshRateComboBox", "75 Hz");

                // Choosing a new back buffer format refills the depth-stencil list, so the earlier
                // D16 choice is expected to give way to D24S8, the same default as at open.
                options.Choose("m_depthStencilFormatComboBox", "D16");
                options.Choose("m_backBufferFormatComboBox", "X8R8G8B8");
                Assert.Equal("D24S8", options.Selected("m_depthStencilFormatComboBox"));
                // Changing the depth-stencil format must keep the chosen 4X MSAA and all six
                // anti-aliasing levels.
                options.Choose("m_antiAliasingLevelComboBox", "4X MSAA");
                options.Choose("m_depthStencilFormatComboBox", "D24X8");
                Assert.Equal(6, options.Items("m_antiAliasingLevelComboBox").Length);
                Assert.Equal("4X MSAA", options.Selected("m_antiAliasingLevelComboBox"));

                // OK is expected to write the choices made above, with 4X MSAA saved as
                // MultisampleType 4.
                options.Ok();
                var graphics = options.Section("Graphics");
                Assert.Equal(new[] { "1024", "768", "75", "X8R8G8B8", "D24X8", "4" },
                             new[] { graphics["HorizontalResolution"], graphics["VerticalResolution"], graphics["RefreshRate"],
                                     graphics["BackBufferFormat"], graphics["DepthStencilFormat"], graphics["MultisampleType"] });
            }
        }

        /// <summary>
        /// Running windowed is expected to leave one resolution and one adapter format, both
        /// locked; unchecking must bring back the full lists and enable both boxes.
        /// </summary>
        [Fact]
        public void RunningWindowedTakesTheDesktopModeAndLocksFormatAndResolution()
        {
            using (Options options = new Options(Options.DefaultHardware()))
            {
                options.Check("m_runWindowedCheckBox", true);
                Assert.Equal(new[] { "1280 x 1024" }, options.Items("m_resolutionComboBox"));
                Assert.Equal("1280 x 1024", options.Selected("m_resolutionComboBox"));
                Assert.Equal(new[] { "X8R8G8B8" }, options.Items("m_adapterFormatComboBox"));
                Assert.False(options.Part<LabelledComboBox>("m_resolutionComboBox").Enabled);
                Assert.False(options.Part<LabelledComboBox>("m_adapterFormatComboBox").Enabled);

                options.Check("m_runWindowedCheckBox", false);
                Assert.Equal(new[] { "X8R8G8B8", "R5G6B5" }, options.Items("m_adapterFormatComboBox"));
                Assert.Equal(new[] { "640 x 480", "800 x 600", "1024 x 768", "1280 x 1024" }, options.Items("m_resolutionComboBox"));
                Assert.True(options.Part<LabelledComboBox>("m_resolutionComboBox").Enabled);
                Assert.True(options.Part<LabelledComboBox>("m_adapterFormatComboBox").Enabled);
            }
        }

        /// <summary>
        /// The default adapter lists three CSAA levels on top of MSAA; 16X CSAA is expected as 4
        /// samples at quality 4, out of qualities 0 to 4.
        /// </summary>
        [Fact]
        public void AnNvidiaAdapterWithEnoughQualityLevelsOffersCsaaAndCustomAntiAliasingUnlocksTypeAndQuality()
        {
            using (Options options = new Options(Options.DefaultHardware()))
            {
                Assert.Equal(new[] { "Off", "2X MSAA", "4X MSAA", "8X CSAA", "8XQ CSAA", "16X CSAA" }, options.Items("m_antiAliasingLevelComboBox"));
                options.Choose("m_antiAliasingLevelComboBox", "16X CSAA");
                Assert.Equal("4 samples", options.Selected("m_multiSampleTypeComboBox"));
                Assert.Equal(new[] { "0", "1", "2", "3", "4" }, options.Items("m_multisampleQualityComboBox"));
                Assert.Equal("4", options.Selected("m_multisampleQualityComboBox"));
                Assert.False(options.Part<Panel>("m_advancedAAPanel").Enabled);

                // Custom anti-aliasing enables the sample type and quality panel and locks the
                // level box; 2 samples offers only quality 0.
                options.Check("m_customAACheckBox", true);
                Assert.True(options.Part<Panel>("m_advancedAAPanel").Enabled);
                Assert.False(options.Part<LabelledComboBox>("m_antiAliasingLevelComboBox").Enabled);
                options.Choose("m_multiSampleTypeComboBox", "2 samples");
                Assert.Equal(new[] { "0" }, options.Items("m_multisampleQualityComboBox"));
            }
        }

        /// <summary>
        /// Each row pairs a vendor id with a four-sample quality count; with the eight-sample type
        /// removed, both rows expect only MSAA up to 4X and no CSAA.
        /// </summary>
        [Theory]
        [InlineData("0x1002", "5")]
        [InlineData("0x10DE", "1")]
        public void OtherVendorsOrTooFewQualityLevelsGetOnlyMultisampling(string vendorId, string fourSampleQualityLevels)
        {
            XElement hardware = Options.DefaultHardware();
            Adapter(hardware).SetAttributeValue("vendorId", vendorId);
            Adapter(hardware).Elements("multiSample").Single(type => (string)type.Attribute("type") == "FourSamples")
                             .SetAttributeValue("qualityLevels", fourSampleQualityLevels);
            Adapter(hardware).Elements("multiSample").Single(type => (string)type.Attribute("type") == "EightSamples").Remove();
            using (Options options = new Options(hardware))
            {
                Assert.Equal(new[] { "Off", "2X MSAA", "4X MSAA" }, options.Items("m_antiAliasingLevelComboBox"));
            }
        }

        /// <summary>
        /// The bar order here fixes the order of every expected position array in these tests.
        /// </summary>
        static int[] EffectPositions(Options options)
        {
            return new[] { "m_shadowTrackBar", "m_reflectionsTrackBar", "m_trackTrackBar", "m_texturesTrackBar", "m_shadersTrackBar",
                           "m_drawDistanceTrackBar", "m_particlesTrackBar", "m_rearViewMirrorTrackBar", "m_mudTrackBar" }
                   .Select(options.Position).ToArray();
        }

        /// <summary>
        /// Shader 3.0 is chosen first so the test shows that presets 0 and 1 force it back to 2.0
        /// and lock the box, while preset 3 unlocks it.
        /// </summary>
        [Fact]
        public void PresetsSetTheEffectsAndTheLowestTwoLockTheShaderTo2()
        {
            using (Options options = new Options(Options.DefaultHardware()))
            {
                options.Choose("m_shaderLevelComboBox", "3.0");
                options.Slide("m_graphicalQualityTrackBar", 0);
                // Preset 0 puts every bar at 0; preset 1 puts all but mud at 1, mud staying off.
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 }, EffectPositions(options));
                Assert.Equal("2.0", options.Selected("m_shaderLevelComboBox"));
                Assert.False(options.Part<LabelledComboBox>("m_shaderLevelComboBox").Enabled);

                options.Slide("m_graphicalQualityTrackBar", 1);
                Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 0 }, EffectPositions(options));
                Assert.False(options.Part<LabelledComboBox>("m_shaderLevelComboBox").Enabled);

                options.Slide("m_graphicalQualityTrackBar", 3);
                Assert.Equal(new[] { 2, 2, 3, 2, 1, 2, 2, 2, 1 }, EffectPositions(options));
                Assert.True(options.Part<LabelledComboBox>("m_shaderLevelComboBox").Enabled);
            }
        }

        /// <summary>
        /// The custom box enables the effect panel and locks the preset bar; unchecking it is
        /// expected to restore the preset's position, so shadow returns from 0 to 1.
        /// </summary>
        [Fact]
        public void TheCustomBoxUnlocksTheEffectsAndMovingOneTurnsItOn()
        {
            using (Options options = new Options(Options.DefaultHardware()))
            {
                Assert.False(options.Part<Panel>("m_advancedGraphicsPanel").Enabled);
                options.Check("m_customGraphicalQualityCheckBox", true);
                Assert.True(options.Part<Panel>("m_advancedGraphicsPanel").Enabled);
                Assert.False(options.Part<Control>("m_graphicalQualityTrackBar").Enabled);

                options.Slide("m_shadowTrackBar", 0);
                options.Check("m_customGraphicalQualityCheckBox", false);
                Assert.Equal(1, options.Position("m_shadowTrackBar"));
                Assert.False(options.Part<Panel>("m_advancedGraphicsPanel").Enabled);

                // Moving an effect bar while custom is off is expected to check the custom box
                // itself and keep the new position.
                options.Slide("m_mudTrackBar", 0);
                Assert.True(options.Part<CheckBox>("m_customGraphicalQualityCheckBox").Checked);
                Assert.Equal(0, options.Position("m_mudTrackBar"));
            }
        }
    }
}
