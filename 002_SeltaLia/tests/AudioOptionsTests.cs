/*
 * Drives the options dialog's audio page through the Options test wrapper. Each test edits the
 * hardware XML from Options.DefaultHardware, opens Options on it, and checks the device list, the
 * connection label or the Audio section that OK writes. Devices are found by their description
 * attribute, so the two constants must equal descriptions in the default hardware.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ApplicationFramework.Controls.LabelledControls;
using Xunit;

namespace SeltaLia.Tests
{
    public class AudioOptionsTests
    {
        const string Speakers = "Speakers (Onboard Audio)";
        const string Headphones = "Headphones (USB Headset)";

        /// <summary>
        /// Single throws when no device, or more than one, has the description, so a changed
        /// default hardware fails here rather than in an assertion.
        /// </summary>
        static XElement SoundDevice(XElement hardware, string description)
        {
            return hardware.Elements("soundDevice").Single(device => (string)device.Attribute("description") == description);
        }

        /// <summary>
        /// The tests expect one of two sentences here, depending on whether the chosen device's
        /// opens attribute is true.
        /// </summary>
        static string Connection(Options options)
        {
            return options.Part<LabelledLabel>("m_audioDeviceConnectionLabel").LabelText;
        }

        [Fact]
        public void TheDevicesAreListedWithTheDefaultOneMarkedAndChosen()
        {
            XElement hardware = Options.DefaultHardware();
            // The default flag moves to the headphones and the speakers are made to fail; the
            // default entry is expected to carry " (Default)" and be selected.
            SoundDevice(hardware, Speakers).SetAttributeValue("default", false);
            SoundDevice(hardware, Headphones).SetAttributeValue("default", true);
            SoundDevice(hardware, Speakers).SetAttributeValue("opens", false);
            using (Options options = new Options(hardware))
            {
                Assert.Equal(new[] { Speakers, Headphones + " (Default)" }, options.Items("m_audioDeviceComboBox"));
                Assert.Equal(Headphones + " (Default)", options.Selected("m_audioDeviceComboBox"));
                Assert.Equal("Audio output device connected", Connection(options));

                options.Choose("m_audioDeviceComboBox", Speakers);
                Assert.Equal("No audio output device connected", Connection(options));
            }
        }

        [Fact]
        public void RefreshTestsTheDeviceAgain()
        {
            XElement hardware = Options.DefaultHardware();
            using (Options options = new Options(hardware))
            {
                // Changing the hardware once the dialog is open leaves the label as it was; only
                // the refresh button below is expected to test the device again.
                SoundDevice(hardware, Speakers).SetAttributeValue("opens", false);
                Options.Use(hardware);
                Assert.Equal("Audio output device connected", Connection(options));

                // The audio tab is selected first because PerformClick raises Click only when the
                // button can be selected, which needs its page shown.
                TabPage audioTab = (TabPage)options.Audio.Parent;
                ((TabControl)audioTab.Parent).SelectedTab = audioTab;
                options.Part<Button>("m_refreshAudioDeviceConnectionButton").PerformClick();
                Assert.Equal("No audio output device connected", Connection(options));
            }
        }

        [Fact]
        public void WithoutSoundDevicesOkSavesTheRestAndKeepsTheSavedDevice()
        {
            XElement hardware = Options.DefaultHardware();
            // With every sound device gone and a DriverGUID already in the file, OK must keep that
            // GUID while writing Quality from slider position 1.
            hardware.Elements("soundDevice").Remove();
            string iniPath = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(iniPath, "[Audio]\nDriverGUID=3f5d2b1c-8a4e-4c6f-9b2d-7e1a0c9f4d21\n");
            using (Options options = new Options(hardware, iniPath))
            {
                options.Slide("m_audioQualityTrackBar", 1);
                options.Ok();
                Assert.Equal("3f5d2b1c-8a4e-4c6f-9b2d-7e1a0c9f4d21", options.Section("Audio")["DriverGUID"]);
                Assert.Equal("1", options.Section("Audio")["Quality"]);
            }
        }

        [Fact]
        public void DeviceQualityAndMixingAreSavedAndLoaded()
        {
            // A second Options reads the file the first one saved and must show the same device,
            // quality and mixing; the hardware button is saved as SoftwareEmulation 0.
            using (Options saved = new Options(Options.DefaultHardware()))
            {
                saved.Choose("m_audioDeviceComboBox", Headphones);
                saved.Slide("m_audioQualityTrackBar", 3);
                saved.Part<RadioButton>("m_hardwareRadioButton").Checked = true;
                saved.Ok();
                Assert.Equal("0", saved.Section("Audio")["SoftwareEmulation"]);

                using (Options loaded = new Options(Options.DefaultHardware(), saved.IniPath))
                {
                    Assert.Equal(Headphones, loaded.Selected("m_audioDeviceComboBox"));
                    Assert.Equal(3, loaded.Position("m_audioQualityTrackBar"));
                    Assert.True(loaded.Part<RadioButton>("m_hardwareRadioButton").Checked);
                    Assert.False(loaded.Part<RadioButton>("m_softwareRadioButton").Checked);
                }
            }
        }
    }
}
