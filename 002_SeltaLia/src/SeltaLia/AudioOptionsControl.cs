using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using SeltaLia.Helpers;
using ApplicationFramework.Helpers;
using ApplicationFramework.Controls.LabelledControls;

namespace SeltaLia
{
    public partial class AudioOptionsControl : UserControl
    {
        /// <summary>
        /// AudioDeviceDescription structure to hold the device information and to override the ToString method for displaying in a combobox properly.
        /// </summary>
        private struct AudioDeviceDescription
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="AudioDeviceDescription"/> struct.
            /// </summary>
            /// <param name="deviceInformation">The device information.</param>
            public AudioDeviceDescription( DeviceInformation deviceInformation )
            {
                DeviceInformation = deviceInformation;
            }

            /// <summary>
            /// Gets a value indicating whether this instance is default device.
            /// </summary>
            /// <value>
            /// 	<c>true</c> if this instance is default device; otherwise, <c>false</c>.
            /// </value>
            public bool IsDefaultDevice
            {
                get { return DeviceInformation.DriverGuid == DSoundHelper.DefaultPlaybackDevice; }
            }

            /// <summary>
            /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
            /// </returns>
            public override string ToString()
            {
                // The combobox shows this text. The default device gets a localized suffix, for
                // example "Speakers (Default)".
                string descriptionString = DeviceInformation.Description;
                if ( IsDefaultDevice )
                {
                    // add '(Default)' to end
                    descriptionString += String.Format( " ({0})", RemapStrings.Instance.RemapString( "DEFAULT" ) );
                }
                return descriptionString;
            }

            /// <summary>
            /// The device information.
            /// </summary>
            public DeviceInformation DeviceInformation;
        }

        /// <summary>
        /// Holds the name of the ini file section for audio settings.
        /// </summary>
        private readonly string c_audioSectionName = "Audio";

        /// <summary>
        /// Holds the name of the ini driver guid.
        /// </summary>
        private readonly string c_audioDriverGuidKeyName = "DriverGUID";

        /// <summary>
        /// Holds the name of the ini quality key parameter.
        /// </summary>
        private readonly string c_audioQualityKeyName = "Quality";

        /// <summary>
        /// Holds the name of the ini software emulation key.
        /// </summary>
        private readonly string c_audioSoftwareEmulationKeyName = "SoftwareEmulation";

        /// <summary>
        /// Holds a list of audio devices
        /// </summary>
        private Collection<AudioDeviceDescription> m_audioDeviceList;

        /// <summary>
        /// Holds the descriptions for each audio level.
        /// </summary>
        private static string[] s_audioLevelDescriptions = new string[] 
            {
                RemapStrings.Instance.RemapString( "NOAUDIO" ),
                RemapStrings.Instance.RemapString( "LQAUDIO" ),
                RemapStrings.Instance.RemapString( "DEFAULTAUDIO" ),
                RemapStrings.Instance.RemapString( "HQAUDIO" ),
            };

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioOptionsControl"/> class.
        /// </summary>
        public AudioOptionsControl()
        {
            InitializeComponent();

            // Labels are indexed by track bar value: 0 no audio, 1 low, 2 default, 3 high.
            m_audioQualityTrackBar.DescriptionLabels = s_audioLevelDescriptions;

            // Enumerate audio devices.
            DevicesCollection audioDevicesCollection = new DevicesCollection();

            // This list holds the same entries in the same order as the combobox items, and
            // loading searches it for the saved GUID.
            m_audioDeviceList = new Collection<AudioDeviceDescription>();

            foreach ( DeviceInformation deviceInformation in audioDevicesCollection )
            {
                AudioDeviceDescription audioDeviceDescription = new AudioDeviceDescription( deviceInformation );

                m_audioDeviceList.Add( audioDeviceDescription );

                m_audioDeviceComboBox.Items.Add( audioDeviceDescription );

                if ( audioDeviceDescription.IsDefaultDevice )
                {
                    // If more than one entry reports being the default, the last one enumerated
                    // stays selected.
                    m_audioDeviceComboBox.SelectedItem = audioDeviceDescription;
                }
            }

            // If no audio device is set as default, select the first in the list.
            if ( m_audioDeviceComboBox.SelectedItem == null && m_audioDeviceComboBox.Items.Count > 0 )
            {
                m_audioDeviceComboBox.SelectedItem = m_audioDeviceComboBox.Items[0];
            }

            // Runs the connection test for the initial selection, whether or not setting
            // SelectedItem above raised the event.
            AudioDeviceComboBox_SelectedIndexChanged( m_audioDeviceComboBox, EventArgs.Empty );

            // Select default quality by default.
            m_audioQualityTrackBar.Value = 2;

            // Select software by default.
            m_softwareRadioButton.Checked = true;

            // Set tool tips.
            if ( !RuntimeHelper.DesignMode )
            {
                m_toolTip.SetToolTip( m_hardwareRadioButton, RemapStrings.Instance.RemapString( "USEAUDIOHARDWARETOOLTIP" ) );
                m_toolTip.SetToolTip( m_softwareRadioButton, RemapStrings.Instance.RemapString( "USESOFTWAREEMULATIONTOOLTIP" ) );
            }
        }

        /// <summary>
        /// Saves the settings to ini.
        /// </summary>
        /// <param name="iniFile">The ini file.</param>
        public void SaveSettingsToIni( IniFile iniFile )
        {
            // Record audio output device GUID to the ini file. With no devices listed the key
            // is left as it is.
            if ( m_audioDeviceComboBox.SelectedItem != null )
            {
                AudioDeviceDescription audioDeviceDescription = (AudioDeviceDescription)m_audioDeviceComboBox.SelectedItem;
                // The GUID is stored as text so loading can match it by string comparison.
                iniFile.WriteValue( c_audioSectionName, c_audioDriverGuidKeyName, audioDeviceDescription.DeviceInformation.DriverGuid.ToString() );
            }
            iniFile.WriteValue( c_audioSectionName, c_audioQualityKeyName, m_audioQualityTrackBar.Value );
            // Software mixing is written as 1 and hardware as 0, the only values loading expects.
            iniFile.WriteValue( c_audioSectionName, c_audioSoftwareEmulationKeyName, m_softwareRadioButton.Checked ? 1 : 0 );
        }

        /// <summary>
        /// Loads the settings from ini.
        /// </summary>
        /// <param name="iniFile">The ini file.</param>
        public void LoadSettingsFromIni( IniFile iniFile )
        {
            // Read audio output device GUID from the ini file.
            AudioDeviceDescription audioDeviceDescription = m_audioDeviceComboBox.SelectedItem == null ? new AudioDeviceDescription() : (AudioDeviceDescription)m_audioDeviceComboBox.SelectedItem;
            // A missing key falls back to the current selection's GUID, so the selection stays as
            // it is. Matching below compares Guid.ToString() text, so a stored GUID in another
            // letter case or format matches nothing and also leaves the selection unchanged. With
            // no devices listed there is nothing to match.
            string audioDriverGUIDString = iniFile.GetString( c_audioSectionName, c_audioDriverGuidKeyName, audioDeviceDescription.DeviceInformation.DriverGuid.ToString() );

            foreach ( AudioDeviceDescription listedDeviceDescription in m_audioDeviceList )
            {
                if ( listedDeviceDescription.DeviceInformation.DriverGuid.ToString() == audioDriverGUIDString )
                {
                    // If a device with the matching GUID exists, set it as the selected device.
                    m_audioDeviceComboBox.SelectedItem = listedDeviceDescription;
                    // Only the first device with a matching GUID is selected.
                    break;
                }
            }

            // Update the hardware status.
            AudioDeviceComboBox_SelectedIndexChanged( m_audioDeviceComboBox, EventArgs.Empty );

            // Read the current settings.
            m_audioQualityTrackBar.Value = iniFile.GetInt32( c_audioSectionName, c_audioQualityKeyName, m_audioQualityTrackBar.Value );

            // Only the value 1 means software mixing; 0, 2 or any other number selects hardware.
            // The fallback is the current radio state, so a missing key changes nothing.
            bool softwareEmulation = ( 1 == iniFile.GetInt32( c_audioSectionName, c_audioSoftwareEmulationKeyName, m_softwareRadioButton.Checked ? 1 : 0 ) );

            // Both buttons are set explicitly so exactly one is checked whatever the stored value
            // was.
            m_softwareRadioButton.Checked = softwareEmulation;
            m_hardwareRadioButton.Checked = !softwareEmulation;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the m_audioDeviceComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AudioDeviceComboBox_SelectedIndexChanged( object sender, EventArgs e )
        {
            TestAudioOutput();
        }

        /// <summary>
        /// Handles the Click event of the RefreshAudioDeviceConnectionButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void RefreshAudioDeviceConnectionButton_Click( object sender, EventArgs e )
        {
            // Re-tests on demand so the label follows a device that was plugged in or removed
            // after the page opened.
            TestAudioOutput();
        }

        /// <summary>
        /// Tests the audio output.
        /// </summary>
        private void TestAudioOutput()
        {
            // With no devices listed nothing is tested and the label keeps its previous text.
            if ( m_audioDeviceComboBox.SelectedItem != null )
            {
                AudioDeviceDescription audioDeviceDescription = (AudioDeviceDescription)m_audioDeviceComboBox.SelectedItem;
                Device device = null;

                try
                {
                    // An entry with an empty GUID is opened through the parameterless constructor,
                    // which uses the default device.
                    if ( Guid.Empty != audioDeviceDescription.DeviceInformation.DriverGuid )
                    {
                        device = new Device( audioDeviceDescription.DeviceInformation.DriverGuid );
                    }
                    else
                    {
                        device = new Device();
                    }

                    if ( device != null )
                    {
                        m_audioDeviceConnectionLabel.LabelText = RemapStrings.Instance.RemapString( "AUDIOOUTPUTDEVICECONNECTED" );
                        device.Dispose();
                    }
                }
                catch ( Exception )
                {
                    // Any exception while opening the device is reported as no output device
                    // connected.
                    m_audioDeviceConnectionLabel.LabelText = RemapStrings.Instance.RemapString( "NOOUTPUTDEVICECONNECTED" );
                }

            }
        }
    }
}
