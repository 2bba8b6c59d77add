namespace SeltaLia
{
    partial class AudioOptionsControl
    {

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioOptionsControl));
            this.m_audioModeGroupBox = new System.Windows.Forms.GroupBox();
            this.m_softwareRadioButton = new System.Windows.Forms.RadioButton();
            this.m_hardwareRadioButton = new System.Windows.Forms.RadioButton();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            this.m_audioDeviceConnectionPanel = new System.Windows.Forms.Panel();
            this.m_refreshAudioDeviceConnectionButton = new System.Windows.Forms.Button();
            this.m_audioDeviceConnectionLabel = new ApplicationFramework.Controls.LabelledControls.LabelledLabel();
            this.m_audioQualityTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_audioDeviceComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_audioModeGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.m_audioDeviceConnectionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_audioModeGroupBox
            // 
            this.m_audioModeGroupBox.Controls.Add(this.m_softwareRadioButton);
            this.m_audioModeGroupBox.Controls.Add(this.m_hardwareRadioButton);
            resources.ApplyResources(this.m_audioModeGroupBox, "m_audioModeGroupBox");
            this.m_audioModeGroupBox.Name = "m_audioModeGroupBox";
            this.m_audioModeGroupBox.TabStop = false;
            // 
            // m_softwareRadioButton
            // 
            resources.ApplyResources(this.m_softwareRadioButton, "m_softwareRadioButton");
            this.m_softwareRadioButton.Name = "m_softwareRadioButton";
            this.m_softwareRadioButton.TabStop = true;
            this.m_softwareRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_hardwareRadioButton
            // 
            resources.ApplyResources(this.m_hardwareRadioButton, "m_hardwareRadioButton");
            this.m_hardwareRadioButton.Name = "m_hardwareRadioButton";
            this.m_hardwareRadioButton.TabStop = true;
            this.m_hardwareRadioButton.UseVisualStyleBackColor = true;
            // 
            // m_pictureBox
            // 
            resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
            this.m_pictureBox.InitialImage = null;
            this.m_pictureBox.Name = "m_pictureBox";
            this.m_pictureBox.TabStop = false;
            // 
            // m_audioDeviceConnectionPanel
            // 
            this.m_audioDeviceConnectionPanel.Controls.Add(this.m_refreshAudioDeviceConnectionButton);
            this.m_audioDeviceConnectionPanel.Controls.Add(this.m_audioDeviceConnectionLabel);
            resources.ApplyResources(this.m_audioDeviceConnectionPanel, "m_audioDeviceConnectionPanel");
            this.m_audioDeviceConnectionPanel.Name = "m_audioDeviceConnectionPanel";
            // 
            // m_refreshAudioDeviceConnectionButton
            // 
            resources.ApplyResources(this.m_refreshAudioDeviceConnectionButton, "m_refreshAudioDeviceConnectionButton");
            this.m_refreshAudioDeviceConnectionButton.Name = "m_refreshAudioDeviceConnectionButton";
            this.m_refreshAudioDeviceConnectionButton.UseVisualStyleBackColor = true;
            this.m_refreshAudioDeviceConnectionButton.Click += new System.EventHandler(this.RefreshAudioDeviceConnectionButton_Click);
            // 
            // m_audioDeviceConnectionLabel
            // 
            this.m_audioDeviceConnectionLabel.DisplayLabelAlign = System.Drawing.ContentAlignment.MiddleLeft;
            resources.ApplyResources(this.m_audioDeviceConnectionLabel, "m_audioDeviceConnectionLabel");
            this.m_audioDeviceConnectionLabel.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_audioDeviceConnectionLabel.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_audioDeviceConnectionLabel.LabelText = "Label text";
            this.m_audioDeviceConnectionLabel.LabelWidth = 200;
            this.m_audioDeviceConnectionLabel.Name = "m_audioDeviceConnectionLabel";
            this.m_audioDeviceConnectionLabel.ToolTip = null;
            // 
            // m_audioQualityTrackBar
            // 
            this.m_audioQualityTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_audioQualityTrackBar, "m_audioQualityTrackBar");
            this.m_audioQualityTrackBar.LabelWidth = 200;
            this.m_audioQualityTrackBar.Name = "m_audioQualityTrackBar";
            this.m_audioQualityTrackBar.Value = 2;
            // 
            // m_audioDeviceComboBox
            // 
            this.m_audioDeviceComboBox.DataSource = null;
            this.m_audioDeviceComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_audioDeviceComboBox, "m_audioDeviceComboBox");
            this.m_audioDeviceComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_audioDeviceComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_audioDeviceComboBox.LabelWidth = 200;
            this.m_audioDeviceComboBox.Name = "m_audioDeviceComboBox";
            this.m_audioDeviceComboBox.ReadOnly = false;
            this.m_audioDeviceComboBox.SelectedIndex = -1;
            this.m_audioDeviceComboBox.SelectedValue = null;
            this.m_audioDeviceComboBox.Sorted = false;
            this.m_audioDeviceComboBox.ToolTip = null;
            this.m_audioDeviceComboBox.ValueMember = "";
            this.m_audioDeviceComboBox.SelectedIndexChanged += new System.EventHandler(this.AudioDeviceComboBox_SelectedIndexChanged);
            // 
            // AudioOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pictureBox);
            this.Controls.Add(this.m_audioModeGroupBox);
            this.Controls.Add(this.m_audioDeviceConnectionPanel);
            this.Controls.Add(this.m_audioQualityTrackBar);
            this.Controls.Add(this.m_audioDeviceComboBox);
            this.Name = "AudioOptionsControl";
            this.m_audioModeGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.m_audioDeviceConnectionPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox m_audioModeGroupBox;
        private System.Windows.Forms.RadioButton m_softwareRadioButton;
        private System.Windows.Forms.RadioButton m_hardwareRadioButton;
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_audioDeviceComboBox;
        private SeltaLia.LabelledControls.LabelledTrackBar m_audioQualityTrackBar;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.PictureBox m_pictureBox;
        private System.Windows.Forms.Panel m_audioDeviceConnectionPanel;
        private System.Windows.Forms.Button m_refreshAudioDeviceConnectionButton;
        private ApplicationFramework.Controls.LabelledControls.LabelledLabel m_audioDeviceConnectionLabel;
    }
}
