using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Samples.DirectX.UtilityToolkit;
using Microsoft.DirectX.Direct3D;
using SeltaLia.Helpers;
using ApplicationFramework.Helpers;

namespace SeltaLia
{
    /// <summary>
    /// The attribute stops the compiler from checking CLS rules for this type. Its public
    /// ModifyDeviceSettings takes the toolkit's DeviceSettings, whose AdapterOrdinal is a uint.
    /// </summary>
    [CLSCompliant(false)]
    public class GraphicsOptionsControl : UserControl
    {
        /// <summary>
        /// Section and key names shared by SaveSettingsToIni and LoadSettingsFromIni. Every value
        /// lives in the one section named here. Each load call passes the current value as its
        /// default, so a key renamed here is simply not found in an existing file, and that setting
        /// keeps its current value.
        /// </summary>
        private readonly string c_graphicsSectionName = "Graphics";
        private readonly string c_adapterOrdinalKeyName = "AdapterOrdinal";
        private readonly string c_renderDeviceKeyName = "RenderDevice";
        /// <summary>
        /// Adapter, back-buffer and depth-stencil formats are stored as enum member names from
        /// ToString and parsed back with Enum.Parse. A name the enum does not know leaves the
        /// current value untouched.
        /// </summary>
        private readonly string c_adapterFormatKeyName = "AdapterFormat";
        private readonly string c_horizontalResolutionKeyName = "HorizontalResolution";
        private readonly string c_verticalResolutionKeyName = "VerticalResolution";
        private readonly string c_backBufferFormatKeyName = "BackBufferFormat";
        private readonly string c_depthStencilFormatKeyName = "DepthStencilFormat";
        /// <summary>
        /// Holds the Index of the chosen AntiAliasingOption. That is the integer multisample type
        /// for the plain entries (0 for OFF, 4 for 4X MSAA), 200 to 203 for the entries from
        /// s_antiAliasingOptions, or -1 when custom anti-aliasing is on.
        /// </summary>
        private readonly string c_antiAliasingLevelKeyName = "AntiAliasingLevel";
        /// <summary>
        /// The raw multisample type and quality are stored next to the level, so custom values that
        /// match no preset survive a save and load.
        /// </summary>
        private readonly string c_multiSampleTypeKeyName = "MultisampleType";
        private readonly string c_multiSampleQualityKeyName = "MultisampleQuality";
        /// <summary>
        /// Only the major number of the shader version is stored, for example 3 for version 3.0.
        /// </summary>
        private readonly string c_shaderVersionKeyName = "ShaderVersion";
        private readonly string c_runWindowedKeyName = "RunWindowed";
        /// <summary>
        /// Holds 0 to 3 for the preset on m_graphicalQualityTrackBar, or -1 when custom quality is
        /// checked. The per-effect keys below are written in both cases.
        /// </summary>
        private readonly string c_graphicQualityKeyName = "GraphicQuality";
        private readonly string c_shadowQualityKeyName = "ShadowQuality";
        private readonly string c_reflectionQualityKeyName = "ReflectionQuality";
        private readonly string c_trackQualityKeyName = "TrackQuality";
        private readonly string c_textureQualityKeyName = "TextureQuality";
        private readonly string c_shaderQualityKeyName = "ShaderQuality";
        private readonly string c_drawDistanceQualityKeyName = "DrawDistanceQuality";
        private readonly string c_particleQualityKeyName = "ParticleQuality";
        private readonly string c_rearViewMirrorQualityKeyName = "RearViewMirrorQuality";
        private readonly string c_mudQualityKeyName = "MudQuality";
        /// <summary>
        /// VSync and RunWindowed are stored as 1 or 0. On load only a stored 1 counts as checked; 0
        /// or any other number clears the box.
        /// </summary>
        private readonly string c_vsyncKeyName = "VSync";
        /// <summary>
        /// Full-screen refresh rate in Hz. 0 is a valid value and RefreshRateDescription shows it
        /// with the DEFAULT string.
        /// </summary>
        private readonly string c_refreshRateKeyName = "RefreshRate";

        /// <summary>
        /// Compared with the adapter's VendorId in DepthStencilFormatComboBox_SelectedIndexChanged.
        /// Every entry of s_antiAliasingOptions carries this value, so those extended anti-aliasing
        /// levels appear only on adapters that report it.
        /// </summary>
        private const int c_nvidiaVendorID = 0x10DE;
        private const int c_atiVendorID = 1002;

        /// <summary>
        /// Container that owns m_toolTip, which is created with it in InitializeComponent;
        /// disposing the container disposes the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// On an explicit dispose, frees the component container; the child controls in Controls
        /// are disposed by the base class. When disposing is false only the base call runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphicsOptionsControl));
            this.m_runWindowedPanel = new System.Windows.Forms.Panel();
            this.m_runWindowedCheckBox = new System.Windows.Forms.CheckBox();
            this.m_advancedAAPanel = new System.Windows.Forms.Panel();
            this.m_generalPanel = new System.Windows.Forms.Panel();
            this.m_vsyncPanel = new System.Windows.Forms.Panel();
            this.m_vsyncCheckBox = new System.Windows.Forms.CheckBox();
            this.m_graphicalQualityPanel = new System.Windows.Forms.Panel();
            this.m_customGraphicalQualityCheckBox = new System.Windows.Forms.CheckBox();
            this.m_generalGroupBox = new System.Windows.Forms.GroupBox();
            this.m_antiAliasingGroupBox = new System.Windows.Forms.GroupBox();
            this.m_simpleAAPanel = new System.Windows.Forms.Panel();
            this.m_customAACheckBox = new System.Windows.Forms.CheckBox();
            this.m_advancedGraphicsPanel = new System.Windows.Forms.Panel();
            this.m_graphicalEffectsGroupBox = new System.Windows.Forms.GroupBox();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_multisampleQualityComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_multiSampleTypeComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_antiAliasingLevelComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_graphicalQualityTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_shaderLevelComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_depthStencilFormatComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_backBufferFormatComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_adapterFormatComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_renderDeviceComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_refreshRateComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_resolutionComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_displayAdapterComboBox = new ApplicationFramework.Controls.LabelledControls.LabelledComboBox();
            this.m_mudTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_rearViewMirrorTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_particlesTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_drawDistanceTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_shadersTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_texturesTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_trackTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_reflectionsTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_shadowTrackBar = new SeltaLia.LabelledControls.LabelledTrackBar();
            this.m_runWindowedPanel.SuspendLayout();
            this.m_advancedAAPanel.SuspendLayout();
            this.m_generalPanel.SuspendLayout();
            this.m_vsyncPanel.SuspendLayout();
            this.m_graphicalQualityPanel.SuspendLayout();
            this.m_generalGroupBox.SuspendLayout();
            this.m_antiAliasingGroupBox.SuspendLayout();
            this.m_simpleAAPanel.SuspendLayout();
            this.m_advancedGraphicsPanel.SuspendLayout();
            this.m_graphicalEffectsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_runWindowedPanel
            // 
            this.m_runWindowedPanel.Controls.Add(this.m_runWindowedCheckBox);
            resources.ApplyResources(this.m_runWindowedPanel, "m_runWindowedPanel");
            this.m_runWindowedPanel.Name = "m_runWindowedPanel";
            // 
            // m_runWindowedCheckBox
            // 
            resources.ApplyResources(this.m_runWindowedCheckBox, "m_runWindowedCheckBox");
            this.m_runWindowedCheckBox.Name = "m_runWindowedCheckBox";
            this.m_runWindowedCheckBox.UseVisualStyleBackColor = true;
            this.m_runWindowedCheckBox.CheckedChanged += new System.EventHandler(this.RunWindowedCheckBox_CheckedChanged);
            // 
            // m_advancedAAPanel
            // 
            resources.ApplyResources(this.m_advancedAAPanel, "m_advancedAAPanel");
            this.m_advancedAAPanel.Controls.Add(this.m_multisampleQualityComboBox);
            this.m_advancedAAPanel.Controls.Add(this.m_multiSampleTypeComboBox);
            this.m_advancedAAPanel.Name = "m_advancedAAPanel";
            // 
            // m_generalPanel
            // 
            resources.ApplyResources(this.m_generalPanel, "m_generalPanel");
            this.m_generalPanel.Controls.Add(this.m_vsyncPanel);
            this.m_generalPanel.Controls.Add(this.m_graphicalQualityPanel);
            this.m_generalPanel.Controls.Add(this.m_shaderLevelComboBox);
            this.m_generalPanel.Controls.Add(this.m_depthStencilFormatComboBox);
            this.m_generalPanel.Controls.Add(this.m_backBufferFormatComboBox);
            this.m_generalPanel.Controls.Add(this.m_adapterFormatComboBox);
            this.m_generalPanel.Controls.Add(this.m_runWindowedPanel);
            this.m_generalPanel.Controls.Add(this.m_renderDeviceComboBox);
            this.m_generalPanel.Controls.Add(this.m_refreshRateComboBox);
            this.m_generalPanel.Controls.Add(this.m_resolutionComboBox);
            this.m_generalPanel.Controls.Add(this.m_displayAdapterComboBox);            
            this.m_generalPanel.Name = "m_generalPanel";
            // 
            // m_vsyncPanel
            // 
            this.m_vsyncPanel.Controls.Add(this.m_vsyncCheckBox);
            resources.ApplyResources(this.m_vsyncPanel, "m_vsyncPanel");
            this.m_vsyncPanel.Name = "m_vsyncPanel";
            // 
            // m_vsyncCheckBox
            // 
            resources.ApplyResources(this.m_vsyncCheckBox, "m_vsyncCheckBox");
            this.m_vsyncCheckBox.Name = "m_vsyncCheckBox";
            this.m_vsyncCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_graphicalQualityPanel
            // 
            this.m_graphicalQualityPanel.Controls.Add(this.m_graphicalQualityTrackBar);
            this.m_graphicalQualityPanel.Controls.Add(this.m_customGraphicalQualityCheckBox);
            resources.ApplyResources(this.m_graphicalQualityPanel, "m_graphicalQualityPanel");
            this.m_graphicalQualityPanel.Name = "m_graphicalQualityPanel";
            // 
            // m_customGraphicalQualityCheckBox
            // 
            resources.ApplyResources(this.m_customGraphicalQualityCheckBox, "m_customGraphicalQualityCheckBox");
            this.m_customGraphicalQualityCheckBox.Name = "m_customGraphicalQualityCheckBox";
            this.m_customGraphicalQualityCheckBox.UseVisualStyleBackColor = true;
            this.m_customGraphicalQualityCheckBox.CheckedChanged += new System.EventHandler(this.CustomGraphicalQualityCheckBox_CheckedChanged);
            // 
            // m_generalGroupBox
            // 
            this.m_generalGroupBox.Controls.Add(this.m_antiAliasingGroupBox);
            this.m_generalGroupBox.Controls.Add(this.m_generalPanel);
            resources.ApplyResources(this.m_generalGroupBox, "m_generalGroupBox");
            this.m_generalGroupBox.Name = "m_generalGroupBox";
            this.m_generalGroupBox.TabStop = false;
            // 
            // m_antiAliasingGroupBox
            // 
            resources.ApplyResources(this.m_antiAliasingGroupBox, "m_antiAliasingGroupBox");
            this.m_antiAliasingGroupBox.Controls.Add(this.m_advancedAAPanel);
            this.m_antiAliasingGroupBox.Controls.Add(this.m_simpleAAPanel);
            this.m_antiAliasingGroupBox.Name = "m_antiAliasingGroupBox";
            this.m_antiAliasingGroupBox.TabStop = false;
            // 
            // m_simpleAAPanel
            // 
            this.m_simpleAAPanel.Controls.Add(this.m_antiAliasingLevelComboBox);
            this.m_simpleAAPanel.Controls.Add(this.m_customAACheckBox);
            resources.ApplyResources(this.m_simpleAAPanel, "m_simpleAAPanel");
            this.m_simpleAAPanel.Name = "m_simpleAAPanel";
            // 
            // m_customAACheckBox
            // 
            resources.ApplyResources(this.m_customAACheckBox, "m_customAACheckBox");
            this.m_customAACheckBox.Name = "m_customAACheckBox";
            this.m_customAACheckBox.UseVisualStyleBackColor = true;
            this.m_customAACheckBox.CheckedChanged += new System.EventHandler(this.CustomAACheckBox_CheckedChanged);
            // 
            // m_advancedGraphicsPanel
            // 
            this.m_advancedGraphicsPanel.Controls.Add(this.m_graphicalEffectsGroupBox);
            resources.ApplyResources(this.m_advancedGraphicsPanel, "m_advancedGraphicsPanel");
            this.m_advancedGraphicsPanel.Name = "m_advancedGraphicsPanel";
            // 
            // m_graphicalEffectsGroupBox
            // 
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_mudTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_rearViewMirrorTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_particlesTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_drawDistanceTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_shadersTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_texturesTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_trackTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_reflectionsTrackBar);
            this.m_graphicalEffectsGroupBox.Controls.Add(this.m_shadowTrackBar);
            resources.ApplyResources(this.m_graphicalEffectsGroupBox, "m_graphicalEffectsGroupBox");
            this.m_graphicalEffectsGroupBox.Name = "m_graphicalEffectsGroupBox";
            this.m_graphicalEffectsGroupBox.TabStop = false;
            // 
            // m_multisampleQualityComboBox
            // 
            this.m_multisampleQualityComboBox.DataSource = null;
            this.m_multisampleQualityComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_multisampleQualityComboBox, "m_multisampleQualityComboBox");
            this.m_multisampleQualityComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_multisampleQualityComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_multisampleQualityComboBox.LabelWidth = 130;
            this.m_multisampleQualityComboBox.Name = "m_multisampleQualityComboBox";
            this.m_multisampleQualityComboBox.ReadOnly = false;
            this.m_multisampleQualityComboBox.SelectedIndex = -1;
            this.m_multisampleQualityComboBox.SelectedValue = null;
            this.m_multisampleQualityComboBox.Sorted = false;
            this.m_multisampleQualityComboBox.ToolTip = null;
            this.m_multisampleQualityComboBox.ValueMember = "";
            this.m_multisampleQualityComboBox.SelectedIndexChanged += new System.EventHandler(this.MultisampleQualityComboBox_SelectedIndexChanged);
            // 
            // m_multiSampleTypeComboBox
            // 
            this.m_multiSampleTypeComboBox.DataSource = null;
            this.m_multiSampleTypeComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_multiSampleTypeComboBox, "m_multiSampleTypeComboBox");
            this.m_multiSampleTypeComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_multiSampleTypeComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_multiSampleTypeComboBox.LabelWidth = 130;
            this.m_multiSampleTypeComboBox.Name = "m_multiSampleTypeComboBox";
            this.m_multiSampleTypeComboBox.ReadOnly = false;
            this.m_multiSampleTypeComboBox.SelectedIndex = -1;
            this.m_multiSampleTypeComboBox.SelectedValue = null;
            this.m_multiSampleTypeComboBox.Sorted = false;
            this.m_multiSampleTypeComboBox.ToolTip = null;
            this.m_multiSampleTypeComboBox.ValueMember = "";
            this.m_multiSampleTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.MultiSampleTypeComboBox_SelectedIndexChanged);
            // 
            // m_antiAliasingLevelComboBox
            // 
            this.m_antiAliasingLevelComboBox.DataSource = null;
            this.m_antiAliasingLevelComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_antiAliasingLevelComboBox, "m_antiAliasingLevelComboBox");
            this.m_antiAliasingLevelComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_antiAliasingLevelComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_antiAliasingLevelComboBox.LabelWidth = 130;
            this.m_antiAliasingLevelComboBox.Name = "m_antiAliasingLevelComboBox";
            this.m_antiAliasingLevelComboBox.ReadOnly = false;
            this.m_antiAliasingLevelComboBox.SelectedIndex = -1;
            this.m_antiAliasingLevelComboBox.SelectedValue = null;
            this.m_antiAliasingLevelComboBox.Sorted = false;
            this.m_antiAliasingLevelComboBox.ToolTip = null;
            this.m_antiAliasingLevelComboBox.ValueMember = "";
            this.m_antiAliasingLevelComboBox.SelectedIndexChanged += new System.EventHandler(this.AntiAliasingLevelComboBox_SelectedIndexChanged);
            // 
            // m_graphicalQualityTrackBar
            // 
            this.m_graphicalQualityTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_graphicalQualityTrackBar, "m_graphicalQualityTrackBar");
            this.m_graphicalQualityTrackBar.LabelWidth = 130;
            this.m_graphicalQualityTrackBar.Name = "m_graphicalQualityTrackBar";
            this.m_graphicalQualityTrackBar.Value = 0;
            this.m_graphicalQualityTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicalQualityTrackBar_TrackBarScroll);
            // 
            // m_shaderLevelComboBox
            // 
            this.m_shaderLevelComboBox.DataSource = null;
            this.m_shaderLevelComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_shaderLevelComboBox, "m_shaderLevelComboBox");
            this.m_shaderLevelComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_shaderLevelComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_shaderLevelComboBox.LabelWidth = 130;
            this.m_shaderLevelComboBox.Name = "m_shaderLevelComboBox";
            this.m_shaderLevelComboBox.ReadOnly = false;
            this.m_shaderLevelComboBox.SelectedIndex = -1;
            this.m_shaderLevelComboBox.SelectedValue = null;
            this.m_shaderLevelComboBox.Sorted = false;
            this.m_shaderLevelComboBox.ToolTip = null;
            this.m_shaderLevelComboBox.ValueMember = "";
            this.m_shaderLevelComboBox.SelectedIndexChanged += new System.EventHandler(this.ShaderLevelComboBox_SelectedIndexChanged);
            // 
            // m_depthStencilFormatComboBox
            // 
            this.m_depthStencilFormatComboBox.DataSource = null;
            this.m_depthStencilFormatComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_depthStencilFormatComboBox, "m_depthStencilFormatComboBox");
            this.m_depthStencilFormatComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_depthStencilFormatComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_depthStencilFormatComboBox.LabelWidth = 112;
            this.m_depthStencilFormatComboBox.Name = "m_depthStencilFormatComboBox";
            this.m_depthStencilFormatComboBox.ReadOnly = false;
            this.m_depthStencilFormatComboBox.SelectedIndex = -1;
            this.m_depthStencilFormatComboBox.SelectedValue = null;
            this.m_depthStencilFormatComboBox.Sorted = false;
            this.m_depthStencilFormatComboBox.ToolTip = null;
            this.m_depthStencilFormatComboBox.ValueMember = "";
            this.m_depthStencilFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.DepthStencilFormatComboBox_SelectedIndexChanged);
            // 
            // m_backBufferFormatComboBox
            // 
            this.m_backBufferFormatComboBox.DataSource = null;
            this.m_backBufferFormatComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_backBufferFormatComboBox, "m_backBufferFormatComboBox");
            this.m_backBufferFormatComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_backBufferFormatComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_backBufferFormatComboBox.LabelWidth = 112;
            this.m_backBufferFormatComboBox.Name = "m_backBufferFormatComboBox";
            this.m_backBufferFormatComboBox.ReadOnly = false;
            this.m_backBufferFormatComboBox.SelectedIndex = -1;
            this.m_backBufferFormatComboBox.SelectedValue = null;
            this.m_backBufferFormatComboBox.Sorted = false;
            this.m_backBufferFormatComboBox.ToolTip = null;
            this.m_backBufferFormatComboBox.ValueMember = "";
            this.m_backBufferFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.BackBufferFormatComboBox_SelectedIndexChanged);
            // 
            // m_adapterFormatComboBox
            // 
            this.m_adapterFormatComboBox.DataSource = null;            
            this.m_adapterFormatComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_adapterFormatComboBox, "m_adapterFormatComboBox");
            this.m_adapterFormatComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_adapterFormatComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_adapterFormatComboBox.LabelWidth = 112;
            this.m_adapterFormatComboBox.Name = "m_adapterFormatComboBox";
            this.m_adapterFormatComboBox.ReadOnly = false;
            this.m_adapterFormatComboBox.SelectedIndex = -1;
            this.m_adapterFormatComboBox.SelectedValue = null;
            this.m_adapterFormatComboBox.Sorted = false;
            this.m_adapterFormatComboBox.ToolTip = null;
            this.m_adapterFormatComboBox.ValueMember = "";
            this.m_adapterFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.AdapterFormatComboBox_SelectedIndexChanged);
            // 
            // m_renderDeviceComboBox
            // 
            this.m_renderDeviceComboBox.DataSource = null;            
            this.m_renderDeviceComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_renderDeviceComboBox, "m_renderDeviceComboBox");
            this.m_renderDeviceComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_renderDeviceComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_renderDeviceComboBox.LabelWidth = 112;
            this.m_renderDeviceComboBox.Name = "m_renderDeviceComboBox";
            this.m_renderDeviceComboBox.ReadOnly = false;
            this.m_renderDeviceComboBox.SelectedIndex = -1;
            this.m_renderDeviceComboBox.SelectedValue = null;
            this.m_renderDeviceComboBox.Sorted = false;
            this.m_renderDeviceComboBox.ToolTip = null;
            this.m_renderDeviceComboBox.ValueMember = "";
            this.m_renderDeviceComboBox.SelectedIndexChanged += new System.EventHandler(this.RenderDeviceComboBox_SelectedIndexChanged);
            // 
            // m_refreshRateComboBox
            // 
            this.m_refreshRateComboBox.DataSource = null;            
            this.m_refreshRateComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_refreshRateComboBox, "m_refreshRateComboBox");
            this.m_refreshRateComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_refreshRateComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_refreshRateComboBox.LabelWidth = 130;
            this.m_refreshRateComboBox.Name = "m_refreshRateComboBox";
            this.m_refreshRateComboBox.ReadOnly = false;
            this.m_refreshRateComboBox.SelectedIndex = -1;
            this.m_refreshRateComboBox.SelectedValue = null;
            this.m_refreshRateComboBox.Sorted = false;
            this.m_refreshRateComboBox.ToolTip = null;
            this.m_refreshRateComboBox.ValueMember = "";
            this.m_refreshRateComboBox.SelectedIndexChanged += new System.EventHandler(this.RefreshRateComboBox_SelectedIndexChanged);
            // 
            // m_resolutionComboBox
            // 
            this.m_resolutionComboBox.DataSource = null;            
            this.m_resolutionComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_resolutionComboBox, "m_resolutionComboBox");
            this.m_resolutionComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_resolutionComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_resolutionComboBox.LabelWidth = 130;
            this.m_resolutionComboBox.Name = "m_resolutionComboBox";
            this.m_resolutionComboBox.ReadOnly = false;
            this.m_resolutionComboBox.SelectedIndex = -1;
            this.m_resolutionComboBox.SelectedValue = null;
            this.m_resolutionComboBox.Sorted = false;
            this.m_resolutionComboBox.ToolTip = null;
            this.m_resolutionComboBox.ValueMember = "";
            this.m_resolutionComboBox.SelectedIndexChanged += new System.EventHandler(this.ResolutionComboBox_SelectedIndexChanged);
            // 
            // m_displayAdapterComboBox
            // 
            this.m_displayAdapterComboBox.DataSource = null;            
            this.m_displayAdapterComboBox.DisplayMember = "";
            resources.ApplyResources(this.m_displayAdapterComboBox, "m_displayAdapterComboBox");
            this.m_displayAdapterComboBox.LabelAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_displayAdapterComboBox.LabelDock = System.Windows.Forms.DockStyle.Left;
            this.m_displayAdapterComboBox.LabelWidth = 130;
            this.m_displayAdapterComboBox.Name = "m_displayAdapterComboBox";
            this.m_displayAdapterComboBox.ReadOnly = false;
            this.m_displayAdapterComboBox.SelectedIndex = -1;
            this.m_displayAdapterComboBox.SelectedValue = null;
            this.m_displayAdapterComboBox.Sorted = false;
            this.m_displayAdapterComboBox.ToolTip = null;
            this.m_displayAdapterComboBox.ValueMember = "";
            this.m_displayAdapterComboBox.SelectedIndexChanged += new System.EventHandler(this.DisplayAdapterComboBox_SelectedIndexChanged);
            // 
            // m_mudTrackBar
            // 
            this.m_mudTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_mudTrackBar, "m_mudTrackBar");
            this.m_mudTrackBar.LabelWidth = 80;
            this.m_mudTrackBar.Name = "m_mudTrackBar";
            this.m_mudTrackBar.Value = 0;
            this.m_mudTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_rearViewMirrorTrackBar
            // 
            this.m_rearViewMirrorTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_rearViewMirrorTrackBar, "m_rearViewMirrorTrackBar");
            this.m_rearViewMirrorTrackBar.LabelWidth = 80;
            this.m_rearViewMirrorTrackBar.Name = "m_rearViewMirrorTrackBar";
            this.m_rearViewMirrorTrackBar.Value = 0;
            this.m_rearViewMirrorTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_particlesTrackBar
            // 
            this.m_particlesTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_particlesTrackBar, "m_particlesTrackBar");
            this.m_particlesTrackBar.LabelWidth = 80;
            this.m_particlesTrackBar.Name = "m_particlesTrackBar";
            this.m_particlesTrackBar.Value = 0;
            this.m_particlesTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_drawDistanceTrackBar
            // 
            this.m_drawDistanceTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_drawDistanceTrackBar, "m_drawDistanceTrackBar");
            this.m_drawDistanceTrackBar.LabelWidth = 80;
            this.m_drawDistanceTrackBar.Name = "m_drawDistanceTrackBar";
            this.m_drawDistanceTrackBar.Value = 0;
            this.m_drawDistanceTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_shadersTrackBar
            // 
            this.m_shadersTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_shadersTrackBar, "m_shadersTrackBar");
            this.m_shadersTrackBar.LabelWidth = 80;
            this.m_shadersTrackBar.Name = "m_shadersTrackBar";
            this.m_shadersTrackBar.Value = 0;
            this.m_shadersTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_texturesTrackBar
            // 
            this.m_texturesTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_texturesTrackBar, "m_texturesTrackBar");
            this.m_texturesTrackBar.LabelWidth = 80;
            this.m_texturesTrackBar.Name = "m_texturesTrackBar";
            this.m_texturesTrackBar.Value = 0;
            this.m_texturesTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_trackTrackBar
            // 
            this.m_trackTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_trackTrackBar, "m_trackTrackBar");
            this.m_trackTrackBar.LabelWidth = 80;
            this.m_trackTrackBar.Name = "m_trackTrackBar";
            this.m_trackTrackBar.Value = 0;
            this.m_trackTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_reflectionsTrackBar
            // 
            this.m_reflectionsTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_reflectionsTrackBar, "m_reflectionsTrackBar");
            this.m_reflectionsTrackBar.LabelWidth = 80;
            this.m_reflectionsTrackBar.Name = "m_reflectionsTrackBar";
            this.m_reflectionsTrackBar.Value = 0;
            this.m_reflectionsTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // m_shadowTrackBar
            // 
            this.m_shadowTrackBar.DescriptionLabels = null;
            resources.ApplyResources(this.m_shadowTrackBar, "m_shadowTrackBar");
            this.m_shadowTrackBar.LabelWidth = 80;
            this.m_shadowTrackBar.Name = "m_shadowTrackBar";
            this.m_shadowTrackBar.Value = 0;
            this.m_shadowTrackBar.TrackBarScroll += new System.EventHandler(this.GraphicElementTrackBar_TrackBarScroll);
            // 
            // GraphicsOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_generalGroupBox);
            this.Controls.Add(this.m_advancedGraphicsPanel);
            this.Name = "GraphicsOptionsControl";
            this.m_runWindowedPanel.ResumeLayout(false);
            this.m_advancedAAPanel.ResumeLayout(false);
            this.m_generalPanel.ResumeLayout(false);
            this.m_vsyncPanel.ResumeLayout(false);
            this.m_graphicalQualityPanel.ResumeLayout(false);
            this.m_graphicalQualityPanel.PerformLayout();
            this.m_generalGroupBox.ResumeLayout(false);
            this.m_generalGroupBox.PerformLayout();
            this.m_antiAliasingGroupBox.ResumeLayout(false);
            this.m_antiAliasingGroupBox.PerformLayout();
            this.m_simpleAAPanel.ResumeLayout(false);
            this.m_simpleAAPanel.PerformLayout();
            this.m_advancedGraphicsPanel.ResumeLayout(false);
            this.m_graphicalEffectsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Holds System.Version items built from the device's vertex shader version. The presets,
        /// SaveSettingsToIni and LoadSettingsFromIni all compare only the Major part.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_shaderLevelComboBox;
        private System.Windows.Forms.Panel m_runWindowedPanel;
        private System.Windows.Forms.CheckBox m_runWindowedCheckBox;
        /// <summary>
        /// Items are boxed ints from 0 to the level count minus one for the selected multisample
        /// type. They compare by value, so Contains and SelectedItem work with plain int quality
        /// values.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_multisampleQualityComboBox;
        /// <summary>
        /// Items are MultiSampleTypeDescription values. NonMaskable is left out, and so is any type
        /// that conflicts with the selected depth format.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_multiSampleTypeComboBox;
        /// <summary>
        /// Items are DepthFormat values, or a single bracketed NOTUSED string when the settings
        /// turn off the automatic depth buffer.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_depthStencilFormatComboBox;
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_backBufferFormatComboBox;
        /// <summary>
        /// Items are Resolution objects taken from m_resolutions, so the same width and height
        /// always yield the same instance and the reference-based Contains checks succeed.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_resolutionComboBox;
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_adapterFormatComboBox;
        /// <summary>
        /// Items are the DeviceType values found for the selected adapter. Hardware is chosen
        /// whenever it is listed.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_renderDeviceComboBox;
        /// <summary>
        /// Items are DisplayAdapterDescription values, shown by the adapter's UniqueDescription.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_displayAdapterComboBox;
        /// <summary>
        /// Holds the multisample type and quality boxes. It is enabled only while
        /// m_customAACheckBox is checked.
        /// </summary>
        private System.Windows.Forms.Panel m_advancedAAPanel;
        private System.Windows.Forms.Panel m_generalPanel;
        private System.Windows.Forms.GroupBox m_generalGroupBox;
        private System.Windows.Forms.GroupBox m_antiAliasingGroupBox;
        /// <summary>
        /// Holds the per-effect sliders. It is enabled only while custom graphical quality is
        /// checked, so in preset mode those sliders follow the preset and cannot be moved.
        /// </summary>
        private System.Windows.Forms.Panel m_advancedGraphicsPanel;
        private System.Windows.Forms.Panel m_graphicalQualityPanel;
        private System.Windows.Forms.CheckBox m_customGraphicalQualityCheckBox;
        /// <summary>
        /// Preset slider. Positions 0 to 3 select the cases of
        /// GraphicalQualityTrackBar_TrackBarScroll, and its labels come from
        /// s_graphicalQualityDescriptions, which has four entries.
        /// </summary>
        private SeltaLia.LabelledControls.LabelledTrackBar m_graphicalQualityTrackBar;
        private System.Windows.Forms.GroupBox m_graphicalEffectsGroupBox;
        private SeltaLia.LabelledControls.LabelledTrackBar m_drawDistanceTrackBar;
        private SeltaLia.LabelledControls.LabelledTrackBar m_shadersTrackBar;
        private SeltaLia.LabelledControls.LabelledTrackBar m_texturesTrackBar;
        private SeltaLia.LabelledControls.LabelledTrackBar m_trackTrackBar;
        private SeltaLia.LabelledControls.LabelledTrackBar m_reflectionsTrackBar;
        private SeltaLia.LabelledControls.LabelledTrackBar m_shadowTrackBar;
        /// <summary>
        /// Items are AntiAliasingOption values: an OFF or NX MSAA entry per supported type, plus
        /// any vendor-matched extended options.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_antiAliasingLevelComboBox;
        private System.Windows.Forms.Panel m_simpleAAPanel;
        private System.Windows.Forms.CheckBox m_customAACheckBox;
        private SeltaLia.LabelledControls.LabelledTrackBar m_particlesTrackBar;
        private SeltaLia.LabelledControls.LabelledTrackBar m_rearViewMirrorTrackBar;
        private SeltaLia.LabelledControls.LabelledTrackBar m_mudTrackBar;
        private System.Windows.Forms.Panel m_vsyncPanel;
        private System.Windows.Forms.CheckBox m_vsyncCheckBox;
        private System.Windows.Forms.ToolTip m_toolTip;
        /// <summary>
        /// Items are RefreshRateDescription values from GetRefreshRateDescription. As structs they
        /// compare by RefreshRate.
        /// </summary>
        private ApplicationFramework.Controls.LabelledControls.LabelledComboBox m_refreshRateComboBox;

        /// <summary>
        /// Builds the starting state in a fixed order. The toolkit enumeration runs first, because
        /// GetDefaultGraphicsDeviceSettings ranks its combos. Next comes m_graphicsDeviceSettings,
        /// which every combo box handler writes into. Then the adapter list and the cascade fill
        /// all the other lists. Last come the preset and anti-aliasing state, which depend on the
        /// lists the cascade built.
        /// </summary>
        public GraphicsOptionsControl()
        {
            InitializeComponent();

            // Fills the toolkit's static adapter list. AdapterInformationList,
            // GetAdapterInformation, GetDeviceInfo and GetDeviceSettingsCombo all read it
            // afterwards.
            Microsoft.Samples.DirectX.UtilityToolkit.Enumeration.Enumerate(null);
            ArrayList adapterInfoList = Microsoft.Samples.DirectX.UtilityToolkit.Enumeration.AdapterInformationList;
            GetDefaultGraphicsDeviceSettings();

            m_displayAdapterComboBox.Items.Clear();
            // The loop index is stored as each description's AdapterOrdinal. Every description
            // goes into m_displayAdapterList, which LoadSettingsFromIni searches by ordinal. The
            // combo box only takes descriptions it does not already contain.
            for (uint i = 0; i < adapterInfoList.Count; i++)
            {
                EnumAdapterInformation info = adapterInfoList[(int)i] as EnumAdapterInformation;

                DisplayAdapterDescription desc = new DisplayAdapterDescription(info, i);
                m_displayAdapterList.Add(desc);

                if (m_displayAdapterComboBox.Items.Contains(desc) == false)
                    m_displayAdapterComboBox.Items.Add(desc);
            }
                           
            // Starts on the first adapter. The handler is called directly, so the device, format,
            // resolution, buffer, multisample, anti-aliasing and shader lists are built even if
            // setting SelectedItem raises no change event.
            if (m_displayAdapterComboBox.Items.Count > 0)
            {
                m_displayAdapterComboBox.SelectedItem = m_displayAdapterComboBox.Items[0];
                DisplayAdapterComboBox_SelectedIndexChanged(m_displayAdapterComboBox, EventArgs.Empty);
            }
                            
            // The label arrays are static and built from RemapStrings once per type. Each slider
            // gets its own array, for example two entries for mud and four for the preset slider.
            m_graphicalQualityTrackBar.DescriptionLabels = s_graphicalQualityDescriptions;
            m_shadowTrackBar.DescriptionLabels = s_shadowDescriptions;
            m_reflectionsTrackBar.DescriptionLabels = s_reflectionDescriptions;
            m_trackTrackBar.DescriptionLabels = s_trackDescriptions;
            m_texturesTrackBar.DescriptionLabels = s_textureDescriptions;
            m_shadersTrackBar.DescriptionLabels = s_shaderDescriptions;
            m_drawDistanceTrackBar.DescriptionLabels = s_drawDistanceDescriptions;
            m_particlesTrackBar.DescriptionLabels = s_particleDescriptions;
            m_rearViewMirrorTrackBar.DescriptionLabels = s_rearViewMirrorDescriptions;
            m_mudTrackBar.DescriptionLabels = s_mudDescriptions;

            // medium graphical quality
            m_graphicalQualityTrackBar.Value = 2;
            // The preset handler is called directly, so the per-effect sliders and shader choice
            // take preset 2's values without waiting for a scroll event.
            GraphicalQualityTrackBar_TrackBarScroll(m_graphicalQualityTrackBar, EventArgs.Empty);

            // The cascade clears m_canShowSimpleAntiAliasing only when it found no anti-aliasing
            // option at all. In that case custom anti-aliasing is forced on and its check box is
            // locked; otherwise the box starts unchecked and editable. The direct handler call
            // then enables the matching panel and, in simple mode, applies the selected option.
            m_customAACheckBox.Checked = CanShowSimpleAntiAliasing() == false;
            m_customAACheckBox.Enabled = CanShowSimpleAntiAliasing();
            CustomAACheckBox_CheckedChanged(m_customAACheckBox, EventArgs.Empty);

            // Tooltips are set only at run time, so the designer never needs RemapStrings to
            // resolve these keys.
            if (RuntimeHelper.DesignMode == false)
            {
                m_toolTip.SetToolTip(m_vsyncCheckBox, RemapStrings.Instance.RemapString("VSYNCTOOLTIP"));
                m_toolTip.SetToolTip(m_customGraphicalQualityCheckBox, RemapStrings.Instance.RemapString("CUSTOMGRAPHICALQUALITYTOOLTIP"));
                m_toolTip.SetToolTip(m_customAACheckBox, RemapStrings.Instance.RemapString("CUSTOMALTIALIASINGTOOLTIP"));
            }
        }

        /// <summary>
        /// Writes the current selection to the Graphics section. Device-level values (adapter,
        /// formats, size, multisample, refresh) come from m_graphicsDeviceSettings, which the
        /// handlers keep in step with the combo boxes. Quality, VSync, windowed and shader values
        /// are read straight from the controls. Every key is written on each call except the
        /// anti-aliasing level, which is skipped when no option is selected.
        /// </summary>
        public void SaveSettingsToIni(IniFile iniFile)
        {
            // The adapter and device are looked up through the toolkit from the current ordinal
            // and device type. They therefore reflect the last handler run rather than the combo
            // box text.
            EnumAdapterInformation enumAdapterInfo = GetCurrentAdapterInfo();
            iniFile.WriteValue(c_graphicsSectionName, c_adapterOrdinalKeyName, (float)enumAdapterInfo.AdapterOrdinal);
            
            EnumDeviceInformation deviceInfo = GetCurrentDeviceInfo();
            iniFile.WriteValue(c_graphicsSectionName, c_renderDeviceKeyName, deviceInfo.DeviceType.ToString());

            iniFile.WriteValue(c_graphicsSectionName, c_adapterFormatKeyName, m_graphicsDeviceSettings.AdapterFormat.ToString());
            iniFile.WriteValue(c_graphicsSectionName, c_horizontalResolutionKeyName, m_graphicsDeviceSettings.presentParams.BackBufferWidth);
            iniFile.WriteValue(c_graphicsSectionName, c_verticalResolutionKeyName, m_graphicsDeviceSettings.presentParams.BackBufferHeight);
            iniFile.WriteValue(c_graphicsSectionName, c_backBufferFormatKeyName, m_graphicsDeviceSettings.presentParams.BackBufferFormat.ToString());
            iniFile.WriteValue(c_graphicsSectionName, c_depthStencilFormatKeyName, m_graphicsDeviceSettings.presentParams.AutoDepthStencilFormat.ToString());

            

            // In custom mode -1 is written in place of the option's Index, so a load restores
            // custom mode and keeps the raw multisample values written below. For example, 4X MSAA
            // writes 4 and 16X CSAA writes 202.
            if (m_antiAliasingLevelComboBox.SelectedItem != null)
            {
                AntiAliasingOption option = (AntiAliasingOption)m_antiAliasingLevelComboBox.SelectedItem;
                int index = option.Index;
                if (m_customAACheckBox.Checked)
                    index = -1;
                iniFile.WriteValue(c_graphicsSectionName, c_antiAliasingLevelKeyName, index);
            }

            // The multisample type is written as its enum integer, for example 4 for FourSamples.
            // The quality is the level index set by
            // MultisampleQualityComboBox_SelectedIndexChanged.
            int multiSampleType = (int)m_graphicsDeviceSettings.presentParams.MultiSample;
            iniFile.WriteValue(c_graphicsSectionName, c_multiSampleTypeKeyName, multiSampleType);            
            iniFile.WriteValue(c_graphicsSectionName, c_multiSampleQualityKeyName, m_graphicsDeviceSettings.presentParams.MultiSampleQuality);

            // The preset is 0 to 3, or -1 in custom mode. The nine effect sliders are written
            // either way, so a custom mix survives a reload.
            int graphicQuality = m_graphicalQualityTrackBar.Value;
            if (m_customGraphicalQualityCheckBox.Checked)
                graphicQuality = -1;
            iniFile.WriteValue(c_graphicsSectionName, c_graphicQualityKeyName, graphicQuality);

            iniFile.WriteValue(c_graphicsSectionName, c_shadowQualityKeyName, m_shadowTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_reflectionQualityKeyName, m_reflectionsTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_trackQualityKeyName, m_trackTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_textureQualityKeyName, m_texturesTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_shaderQualityKeyName, m_shadersTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_drawDistanceQualityKeyName, m_drawDistanceTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_particleQualityKeyName, m_particlesTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_rearViewMirrorQualityKeyName, m_rearViewMirrorTrackBar.Value);
            iniFile.WriteValue(c_graphicsSectionName, c_mudQualityKeyName, m_mudTrackBar.Value);

            iniFile.WriteValue(c_graphicsSectionName, c_vsyncKeyName, m_vsyncCheckBox.Checked ? 1 : 0);
                        
            // Defaults to 2 when the shader box holds no Version selection. Otherwise only the
            // major number is kept, so 3.0 writes 3.
            int preferedShaderVersion = 2;
            if (m_shaderLevelComboBox.SelectedItem is Version)
            {                
                Version shaderVersion = (Version)m_shaderLevelComboBox.SelectedItem;
                preferedShaderVersion = shaderVersion.Major;
            }
            iniFile.WriteValue(c_graphicsSectionName, c_shaderVersionKeyName, preferedShaderVersion);
                        
            // The windowed flag is taken from the check box, which
            // RunWindowedCheckBox_CheckedChanged mirrors into presentParams.Windowed.
            iniFile.WriteValue(c_graphicsSectionName, c_runWindowedKeyName, m_runWindowedCheckBox.Checked ? 1 : 0);

            // For a windowed selection this is the desktop mode's refresh rate, which
            // RunWindowedCheckBox_CheckedChanged copied in.
            iniFile.WriteValue(c_graphicsSectionName, c_refreshRateKeyName, m_graphicsDeviceSettings.presentParams.FullScreenRefreshRateInHz);         
        }

        /// <summary>
        /// Reads the Graphics section into m_graphicsDeviceSettings and the controls, then rebuilds
        /// every list from the result. Each Get call passes the current value as its default, so a
        /// missing key keeps what the constructor chose. The constructor must have run first,
        /// because the defaults and the rebuild read the current adapter and device information.
        /// Values that the rebuilt lists do not offer are replaced by the cascade's own choices.
        /// </summary>
        public void LoadSettingsFromIni(IniFile iniFile)
        {            
            EnumAdapterInformation enumAdapterInfo = GetCurrentAdapterInfo();
            // The stored value is cast to uint. The current adapter's ordinal is the default when
            // the key is absent.
            m_graphicsDeviceSettings.AdapterOrdinal = (uint)iniFile.GetInt32(c_graphicsSectionName, c_adapterOrdinalKeyName, (int)enumAdapterInfo.AdapterOrdinal);

            // Selects the combo entry for the loaded ordinal. When no description has that
            // ordinal, the selection stays on the previous adapter.
            foreach (DisplayAdapterDescription desc in m_displayAdapterList)
            {
                if (desc.AdapterOrdinal == m_graphicsDeviceSettings.AdapterOrdinal)
                {
                    m_displayAdapterComboBox.SelectedItem = desc;
                    break;
                }
            }
            // An ordinal with no adapter on this machine falls back to the current adapter.
            if (GetCurrentAdapterInfo() == null)
                m_graphicsDeviceSettings.AdapterOrdinal = enumAdapterInfo.AdapterOrdinal;

            // The device type stays as it was when the stored name is not a DeviceType member:
            // Enum.Parse throws and the empty catch swallows the exception. The three format
            // blocks below follow the same pattern.
            EnumDeviceInformation deviceInfo = GetCurrentDeviceInfo();
            string typeString = iniFile.GetString(c_graphicsSectionName, c_renderDeviceKeyName, deviceInfo.DeviceType.ToString());
            try
            {
                m_graphicsDeviceSettings.DeviceType = (DeviceType)Enum.Parse(typeof(DeviceType), typeString);
            }
            catch(Exception)
            {

            }

            string formatString = iniFile.GetString(c_graphicsSectionName, c_adapterFormatKeyName, m_graphicsDeviceSettings.AdapterFormat.ToString());
            try
            {                
                m_graphicsDeviceSettings.AdapterFormat = (Format)Enum.Parse(typeof(Format), formatString);
            }
            catch (Exception)
            {

            }

            // Width and height are read as 16-bit values, with the current size as the default.
            // They only seed the reselection that the cascade performs later.
            m_graphicsDeviceSettings.presentParams.BackBufferWidth = iniFile.GetInt16(c_graphicsSectionName, c_horizontalResolutionKeyName, (short)m_graphicsDeviceSettings.presentParams.BackBufferWidth);
            m_graphicsDeviceSettings.presentParams.BackBufferHeight = iniFile.GetInt16(c_graphicsSectionName, c_verticalResolutionKeyName, (short)m_graphicsDeviceSettings.presentParams.BackBufferHeight);

            string backBufferFormatString = iniFile.GetString(c_graphicsSectionName, c_backBufferFormatKeyName, m_graphicsDeviceSettings.presentParams.BackBufferFormat.ToString());
            try
            {                
                m_graphicsDeviceSettings.presentParams.BackBufferFormat = (Format)Enum.Parse(typeof(Format), backBufferFormatString);
            }
            catch (Exception)
            {

            }

            string depthStencilFormatString = iniFile.GetString(c_graphicsSectionName, c_depthStencilFormatKeyName, m_graphicsDeviceSettings.presentParams.AutoDepthStencilFormat.ToString());
            try
            {                
                m_graphicsDeviceSettings.presentParams.AutoDepthStencilFormat = (DepthFormat)Enum.Parse(typeof(DepthFormat), depthStencilFormatString);
            }
            catch (Exception)
            {

            }

            // The default for the level is the selected option's Index, or -1 when nothing is
            // selected. So when nothing is selected and the key is missing, the result is custom
            // mode.
            int antiAliasingLevel = -1;
            if (m_antiAliasingLevelComboBox.SelectedItem != null)
            {
                AntiAliasingOption option = (AntiAliasingOption)m_antiAliasingLevelComboBox.SelectedItem;
                antiAliasingLevel = option.Index;
            }

            antiAliasingLevel = iniFile.GetInt32(c_graphicsSectionName, c_antiAliasingLevelKeyName, antiAliasingLevel);
            m_customAACheckBox.Checked = antiAliasingLevel == -1;
                        
            // In simple mode the option with the stored Index is selected. If the rebuilt list has
            // no such option, for example an extended option saved on a different adapter, the
            // previous selection stays.
            if(m_customAACheckBox.Checked == false)
            {
                foreach (AntiAliasingOption option in m_antiAliasingLevelComboBox.Items)
                {
                    if (option.Index == antiAliasingLevel)
                    {
                        m_antiAliasingLevelComboBox.SelectedItem = option;
                        break;
                    }
                }
            }
                        
            // The stored integer is cast straight to MultiSampleType. The cascade below replaces
            // it if the current device and depth format do not offer that type.
            int multiSampleType = (int)m_graphicsDeviceSettings.presentParams.MultiSample;
            int iniValue = iniFile.GetInt32(c_graphicsSectionName, c_multiSampleTypeKeyName, multiSampleType);

            try
            {                
                m_graphicsDeviceSettings.presentParams.MultiSample = (MultiSampleType)iniValue;
            }
            catch (Exception)
            {

            }

            m_graphicsDeviceSettings.presentParams.MultiSampleQuality = iniFile.GetInt32(c_graphicsSectionName, c_multiSampleQualityKeyName, m_graphicsDeviceSettings.presentParams.MultiSampleQuality);

            // In preset mode the stored preset is put on the slider before the handler runs, and
            // the handler applies that preset to every effect slider. The effect values read next
            // from the file then overwrite the preset's values. In custom mode the handler only
            // enables the effect sliders.
            int graphicQuality = iniFile.GetInt32(c_graphicsSectionName, c_graphicQualityKeyName, m_graphicalQualityTrackBar.Value);
            m_customGraphicalQualityCheckBox.Checked = graphicQuality == -1;
            if (m_customGraphicalQualityCheckBox.Checked == false)
                m_graphicalQualityTrackBar.Value = graphicQuality;
            CustomGraphicalQualityCheckBox_CheckedChanged(m_customGraphicalQualityCheckBox, EventArgs.Empty);

            m_shadowTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_shadowQualityKeyName, m_shadowTrackBar.Value);
            m_reflectionsTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_reflectionQualityKeyName, m_reflectionsTrackBar.Value);
            m_trackTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_trackQualityKeyName, m_trackTrackBar.Value);
            m_texturesTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_textureQualityKeyName, m_texturesTrackBar.Value);
            m_shadersTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_shaderQualityKeyName, m_shadersTrackBar.Value);
            m_drawDistanceTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_drawDistanceQualityKeyName, m_drawDistanceTrackBar.Value);
            m_particlesTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_particleQualityKeyName, m_particlesTrackBar.Value);
            m_rearViewMirrorTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_rearViewMirrorQualityKeyName, m_rearViewMirrorTrackBar.Value);
            m_mudTrackBar.Value = iniFile.GetInt32(c_graphicsSectionName, c_mudQualityKeyName, m_mudTrackBar.Value);

            m_vsyncCheckBox.Checked = iniFile.GetInt32(c_graphicsSectionName, c_vsyncKeyName, m_vsyncCheckBox.Checked ? 1 : 0) == 1;

            m_runWindowedCheckBox.Checked = iniFile.GetInt32(c_graphicsSectionName, c_runWindowedKeyName, m_runWindowedCheckBox.Checked ? 1 : 0) == 1;

            // In full-screen mode the loaded rate survives the rebuild only if the refresh list
            // built for the loaded resolution contains it; otherwise the first listed rate is
            // taken. Windowed mode replaces it with the desktop rate.
            m_graphicsDeviceSettings.presentParams.FullScreenRefreshRateInHz = iniFile.GetInt32(c_graphicsSectionName, c_refreshRateKeyName, m_graphicsDeviceSettings.presentParams.FullScreenRefreshRateInHz);

            // Reruns the whole cascade (adapter, device, windowed, format, resolution, refresh,
            // buffer formats, multisample, anti-aliasing, shader list) so every list is rebuilt
            // from the values loaded above. The cascade writes each selection back into
            // m_graphicsDeviceSettings, and it also resets AdapterOrdinal to the selected adapter,
            // so an ordinal with no matching adapter falls back to the current selection here.
            // The cascade prefers A8R8G8B8 and D24S8 to the loaded formats, so those are chosen
            // again once their lists are rebuilt.
            Format loadedBackBufferFormat = m_graphicsDeviceSettings.presentParams.BackBufferFormat;
            DepthFormat loadedDepthStencilFormat = m_graphicsDeviceSettings.presentParams.AutoDepthStencilFormat;
            DisplayAdapterComboBox_SelectedIndexChanged(m_displayAdapterComboBox, EventArgs.Empty);
            // The back-buffer format is restored first, because
            // BackBufferFormatComboBox_SelectedIndexChanged rebuilds the depth list and picks
            // D24S8 again. Restoring the depth format afterwards keeps the loaded one. Each
            // restore is skipped when the rebuilt list lacks the loaded value.
            if (m_backBufferFormatComboBox.Items.Contains(loadedBackBufferFormat))
            {
                m_backBufferFormatComboBox.SelectedItem = loadedBackBufferFormat;
                BackBufferFormatComboBox_SelectedIndexChanged(m_backBufferFormatComboBox, EventArgs.Empty);
            }
            // Reselecting the depth format rebuilds the multisample and anti-aliasing lists
            // against it, so the loaded multisample type is checked again for conflicts with this
            // format.
            if (m_depthStencilFormatComboBox.Items.Contains(loadedDepthStencilFormat))
            {
                m_depthStencilFormatComboBox.SelectedItem = loadedDepthStencilFormat;
                DepthStencilFormatComboBox_SelectedIndexChanged(m_depthStencilFormatComboBox, EventArgs.Empty);
            }

            // Needs to be set after device enumeration
            int prefShaderVersion = 2;
            // The default major version is 2 when the key is missing.
            prefShaderVersion = iniFile.GetInt32(c_graphicsSectionName, c_shaderVersionKeyName, prefShaderVersion);
            
            // Selects the first listed version with the stored major number and records it in
            // m_preferredShaderVersion, where presets 2 and 3 stop their search. With no match,
            // the cascade's choice stays.
            foreach (Version version in m_shaderLevelComboBox.Items)
            {
                if (version.Major == prefShaderVersion)
                {
                    m_shaderLevelComboBox.SelectedItem = version;
                    m_preferredShaderVersion = version.Major;
                    break;
                }
            }
        }

        /// <summary>
        /// Top of the cascade. Records the chosen adapter, rebuilds the device type list from the
        /// adapter's enumerated devices, and runs RenderDeviceComboBox_SelectedIndexChanged, which
        /// continues down through windowed mode, formats, resolution and multisampling. Only after
        /// that does it build the shader list from the selected device's caps, so the shader choice
        /// always matches the final device type.
        /// </summary>
        private void DisplayAdapterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_displayAdapterComboBox.SelectedItem != null)
            {
                DisplayAdapterDescription desc = (DisplayAdapterDescription)m_displayAdapterComboBox.SelectedItem;
                m_graphicsDeviceSettings.AdapterOrdinal = desc.AdapterOrdinal;
            }

            EnumAdapterInformation enumAdapterInfo = GetCurrentAdapterInfo();
            m_renderDeviceComboBox.Items.Clear();

            // The Contains check keeps each device type once, even if the toolkit lists a type
            // more than once.
            foreach (EnumDeviceInformation enumDeviceInfo in enumAdapterInfo.deviceInfoList)
            {
                if (m_renderDeviceComboBox.Items.Contains(enumDeviceInfo.DeviceType) == false)
                    m_renderDeviceComboBox.Items.Add(enumDeviceInfo.DeviceType);
            }

            if (m_renderDeviceComboBox.Items.Contains(DeviceType.Hardware))
                m_renderDeviceComboBox.SelectedItem = DeviceType.Hardware;
            else if (m_renderDeviceComboBox.Items.Count > 0)
                m_renderDeviceComboBox.SelectedItem = m_renderDeviceComboBox.Items[0];

            RenderDeviceComboBox_SelectedIndexChanged(m_renderDeviceComboBox, EventArgs.Empty);
            
            m_shaderLevelComboBox.Items.Clear();
            // Caps are read for the final device type that the cascade above chose.
            Caps caps = Manager.GetDeviceCaps((int)m_graphicsDeviceSettings.AdapterOrdinal, m_graphicsDeviceSettings.DeviceType);
                        
            // The list always holds the reported vertex shader version, plus 2.0 when the device
            // reports more than 2.0 and 3.0 when it reports more than 3.0. The variable ends on
            // the last version added. For example, reported 3.0 gives items 3.0 and 2.0 with 2.0
            // selected; reported 2.0 gives only 2.0; reported 1.1 gives only 1.1.
            Version version = caps.VertexShaderVersion;
            m_shaderLevelComboBox.Items.Add(caps.VertexShaderVersion);

            if (caps.VertexShaderVersion > new Version(2, 0))
            {
                version = new Version(2, 0);
                m_shaderLevelComboBox.Items.Add(version);
            }
            if (caps.VertexShaderVersion > new Version(3, 0))
            {
                version = new Version(3, 0);
                m_shaderLevelComboBox.Items.Add(version);
            }
            // A device below 2.0, for example 1.1, raises InsufficientCapabilityDetected with the
            // reported version. The list and selection are still filled.
            if (caps.VertexShaderVersion < new Version(2, 0))
                OnInsufficientCapabilityDetected(caps.VertexShaderVersion);
            m_shaderLevelComboBox.SelectedItem = version;

            m_shaderLevelComboBox.Sorted = true;
        }

        /// <summary>
        /// Raised from the adapter handler whenever the selected device reports a vertex shader
        /// version below 2.0. The constructor's first check runs before any handler can subscribe.
        /// A subscriber therefore sees the event only from later adapter changes or from
        /// LoadSettingsFromIni, which reruns the adapter handler.
        /// </summary>
        public event EventHandler InsufficientCapabilityDetected;
        /// <summary>
        /// The null check skips raising the event when nobody has subscribed.
        /// </summary>
        private void OnInsufficientCapabilityDetected(Version existingVersion)
        {
            if (InsufficientCapabilityDetected != null)
                InsufficientCapabilityDetected(this, new ShaderCapabilityEventArgs(existingVersion));
        }

        /// <summary>
        /// Records the device type, then inspects every settings combo of that device to decide
        /// whether windowed mode can be chosen, and hands on to RunWindowedCheckBox_CheckedChanged.
        /// For example, a device whose combos are all full screen forces the box off and disables
        /// it.
        /// </summary>
        private void RenderDeviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_renderDeviceComboBox.SelectedItem != null)
                m_graphicsDeviceSettings.DeviceType = (DeviceType)m_renderDeviceComboBox.SelectedItem;

            EnumDeviceInformation enumDeviceInfo = GetCurrentDeviceInfo();
            bool anyWindowedDevice = false;
            bool anyFullScreenDevice = false;

            foreach (EnumDeviceSettingsCombo settingsCombo in enumDeviceInfo.deviceSettingsList)
            {
                if (settingsCombo.IsWindowed)
                    anyWindowedDevice = true;
                else
                    anyFullScreenDevice = true;
            }

            // Without windowed combos the device can only run full screen, and without full-screen
            // combos it can only run windowed; in both cases the box is locked. When both exist,
            // the previous windowed choice from presentParams is restored.
            if (anyWindowedDevice == false)
            {
                m_runWindowedCheckBox.Checked = false;
                m_runWindowedCheckBox.Enabled = false;
            }
            else if (anyFullScreenDevice == false)
            {
                m_runWindowedCheckBox.Checked = true;
                m_runWindowedCheckBox.Enabled = false;
            }
            else
            {
                m_runWindowedCheckBox.Checked = m_graphicsDeviceSettings.presentParams.Windowed;
                m_runWindowedCheckBox.Enabled = true;
            }

            // Setting Checked above raises CheckedChanged only when the value changes. This direct
            // call makes sure the formats, resolutions and buffers are rebuilt for the new device
            // either way.
            RunWindowedCheckBox_CheckedChanged(m_runWindowedCheckBox, EventArgs.Empty);
        }

        /// <summary>
        /// Records the adapter format and rebuilds the resolution list from the adapter's display
        /// modes in that format. It then rebuilds the back-buffer format list from the device's
        /// combos that match both this format and the windowed choice. Each list is followed by a
        /// direct call to its handler, so the rest of the cascade runs.
        /// </summary>
        private void AdapterFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_adapterFormatComboBox.SelectedItem != null)
                m_graphicsDeviceSettings.AdapterFormat = (Format)m_adapterFormatComboBox.SelectedItem;

            m_resolutionComboBox.Items.Clear();

            EnumAdapterInformation adapterInfo = GetCurrentAdapterInfo();
            // Only modes of at least 640 by 480 in the selected format are offered. A mode listed
            // at several refresh rates adds its size once, because AddResolution reuses one
            // Resolution per size.
            foreach (DisplayMode mode in adapterInfo.displayModeList)
            {
                if (mode.Format == m_graphicsDeviceSettings.AdapterFormat
                    && mode.Width >= 640 && mode.Height >= 480)
                {
                    AddResolution((short)mode.Width, (short)mode.Height);
                }
            }

            // The current back-buffer size is reselected when the new list has it. For example,
            // 1024 x 768 stays selected after switching between two formats that both offer it;
            // otherwise this step chooses nothing.
            int horzRes = m_graphicsDeviceSettings.presentParams.BackBufferWidth;
            int vertRes = m_graphicsDeviceSettings.presentParams.BackBufferHeight;
            if (m_resolutions.ContainsKey(horzRes)
                && m_resolutions[horzRes].ContainsKey(vertRes))
            {
                Resolution res = m_resolutions[horzRes][vertRes];
                if (m_resolutionComboBox.Items.Contains(res))
                    m_resolutionComboBox.SelectedItem = res;
            }

            ResolutionComboBox_SelectedIndexChanged(m_resolutionComboBox, EventArgs.Empty);

            EnumDeviceInformation enumDeviceInfo = GetCurrentDeviceInfo();

            bool foundAny = false;
            // The windowed choice is read from the check box, which
            // RunWindowedCheckBox_CheckedChanged keeps equal to presentParams.Windowed.
            bool windowed = m_runWindowedCheckBox.Checked;

            m_backBufferFormatComboBox.Items.Clear();
            foreach (EnumDeviceSettingsCombo deviceCombo in enumDeviceInfo.deviceSettingsList)
            {
                if (deviceCombo.IsWindowed == windowed
                    && deviceCombo.AdapterFormat == m_graphicsDeviceSettings.AdapterFormat)
                {
                    foundAny = true;
                    if (m_backBufferFormatComboBox.Items.Contains(deviceCombo.BackBufferFormat) == false)
                        m_backBufferFormatComboBox.Items.Add(deviceCombo.BackBufferFormat);
                }
            }

            // The back-buffer preference order is A8R8G8B8, then X8R8G8B8, then the current
            // format, then the first listed. This order also overrides a loaded format, which
            // LoadSettingsFromIni restores afterwards.
            if (m_backBufferFormatComboBox.Items.Contains(Format.A8R8G8B8))
                m_backBufferFormatComboBox.SelectedItem = Format.A8R8G8B8;
            else if (m_backBufferFormatComboBox.Items.Contains(Format.X8R8G8B8))
                m_backBufferFormatComboBox.SelectedItem = Format.X8R8G8B8;
            else if (m_backBufferFormatComboBox.Items.Contains(m_graphicsDeviceSettings.presentParams.BackBufferFormat))
                m_backBufferFormatComboBox.SelectedItem = m_graphicsDeviceSettings.presentParams.BackBufferFormat;
            else if (m_backBufferFormatComboBox.Items.Count > 0)
                m_backBufferFormatComboBox.SelectedItem = m_backBufferFormatComboBox.Items[0];

            BackBufferFormatComboBox_SelectedIndexChanged(m_backBufferFormatComboBox, EventArgs.Empty);

            // When no combo matches this format and windowed choice, the box is disabled. If the
            // settings are windowed, the control also switches to full screen and reruns the
            // windowed handler, which rebuilds the lists for full-screen combos.
            if (foundAny == false)
            {
                m_runWindowedCheckBox.Enabled = false;
                if (m_graphicsDeviceSettings.presentParams.Windowed)
                {
                    m_runWindowedCheckBox.Checked = false;
                    RunWindowedCheckBox_CheckedChanged(m_runWindowedCheckBox, e);
                }
            }
        }

        /// <summary>
        /// Acts only when a resolution is selected. Writes the size into presentParams and rebuilds
        /// the refresh list from display modes with the same format, width and height, keeping the
        /// previous rate when it is still listed. For example, a previous 60 Hz with modes at 60
        /// and 75 Hz keeps 60 Hz, while a previous 85 Hz picks the first listed rate instead.
        /// </summary>
        private void ResolutionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_resolutionComboBox.SelectedItem != null)
            {
                Resolution resolution = (Resolution)m_resolutionComboBox.SelectedItem;
                m_graphicsDeviceSettings.presentParams.BackBufferHeight = resolution.Height;
                m_graphicsDeviceSettings.presentParams.BackBufferWidth = resolution.Width;

                int initialRefreshRate = m_graphicsDeviceSettings.presentParams.FullScreenRefreshRateInHz;
                // The previous rate's description is fetched before the list is cleared. Being
                // structs, descriptions compare by rate, so the Contains test below finds the
                // previous rate.
                RefreshRateDescription initialRefreshRateDesc = GetRefreshRateDescription(initialRefreshRate);

                m_refreshRateComboBox.Items.Clear();

                EnumAdapterInformation enumAdapterInfo = GetCurrentAdapterInfo();
                Format adapterFormat = m_graphicsDeviceSettings.AdapterFormat;

                foreach (DisplayMode displayMode in enumAdapterInfo.displayModeList)
                {
                    if (displayMode.Format == adapterFormat &&
                        displayMode.Width == resolution.Width &&
                        displayMode.Height == resolution.Height)
                    {
                        RefreshRateDescription desc = GetRefreshRateDescription(displayMode.RefreshRate);
                        if (m_refreshRateComboBox.Items.Contains(desc) == false)
                            m_refreshRateComboBox.Items.Add(desc);
                    }
                }

                if (m_refreshRateComboBox.Items.Contains(initialRefreshRateDesc))
                    m_refreshRateComboBox.SelectedItem = initialRefreshRateDesc;
                else if (m_refreshRateComboBox.Items.Count > 0)
                    m_refreshRateComboBox.SelectedItem = m_refreshRateComboBox.Items[0];                

                RefreshRateComboBox_SelectedIndexChanged(m_refreshRateComboBox, e);
            }
        }

        /// <summary>
        /// Only copies the chosen rate into presentParams; no later list depends on the refresh
        /// rate.
        /// </summary>
        private void RefreshRateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_refreshRateComboBox.SelectedItem != null)
            {
                RefreshRateDescription desc = (RefreshRateDescription)m_refreshRateComboBox.SelectedItem;
                m_graphicsDeviceSettings.presentParams.FullScreenRefreshRateInHz = desc.RefreshRate;
            }
        }

        /// <summary>
        /// Mirrors the windowed choice into presentParams and rebuilds the adapter format and
        /// resolution lists for it. In windowed mode both boxes are disabled, and the adapter
        /// format, back-buffer size and refresh rate are forced to the adapter's current desktop
        /// mode. The lists then contain only that mode's format and size.
        /// </summary>
        private void RunWindowedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool windowed = m_runWindowedCheckBox.Checked;
            m_graphicsDeviceSettings.presentParams.Windowed = windowed;

            m_adapterFormatComboBox.Enabled = windowed == false;
            m_resolutionComboBox.Enabled = windowed == false;

            if (m_graphicsDeviceSettings.presentParams.Windowed == true)
            {
                // Manager.Adapters is indexed with the current ordinal. Its current display mode
                // supplies the format, size and refresh rate for windowed rendering.
                DisplayMode mode = Manager.Adapters[(int)m_graphicsDeviceSettings.AdapterOrdinal].CurrentDisplayMode;
                m_graphicsDeviceSettings.AdapterFormat = mode.Format;
                m_graphicsDeviceSettings.presentParams.BackBufferWidth = mode.Width;
                m_graphicsDeviceSettings.presentParams.BackBufferHeight = mode.Height;
                m_graphicsDeviceSettings.presentParams.FullScreenRefreshRateInHz = mode.RefreshRate;
            }

            EnumDeviceInformation enumDeviceInfo = GetCurrentDeviceInfo();

            // Adapter format
            m_adapterFormatComboBox.Items.Clear();
            // Windowed mode lists only the desktop format. Full screen lists every adapter format
            // found in any of the device's combos, windowed or not.
            if (windowed)
            {
                if (m_adapterFormatComboBox.Items.Contains(m_graphicsDeviceSettings.AdapterFormat) == false)
                    m_adapterFormatComboBox.Items.Add(m_graphicsDeviceSettings.AdapterFormat);
            }
            else
            {
                foreach (EnumDeviceSettingsCombo deviceCombo in enumDeviceInfo.deviceSettingsList)
                {
                    if (m_adapterFormatComboBox.Items.Contains(deviceCombo.AdapterFormat) == false)
                        m_adapterFormatComboBox.Items.Add(deviceCombo.AdapterFormat);
                }
            }

            // Same preference order as the back-buffer list: A8R8G8B8, then X8R8G8B8, then the
            // current format, then the first listed.
            if (m_adapterFormatComboBox.Items.Contains(Format.A8R8G8B8))
                m_adapterFormatComboBox.SelectedItem = Format.A8R8G8B8;
            else if (m_adapterFormatComboBox.Items.Contains(Format.X8R8G8B8))
                m_adapterFormatComboBox.SelectedItem = Format.X8R8G8B8;
            else if (m_adapterFormatComboBox.Items.Contains(m_graphicsDeviceSettings.AdapterFormat))
                m_adapterFormatComboBox.SelectedItem = m_graphicsDeviceSettings.AdapterFormat;
            else if (m_adapterFormatComboBox.Items.Count > 0)
                m_adapterFormatComboBox.SelectedItem = m_adapterFormatComboBox.Items[0];

           
            // Called directly so the resolution and buffer lists follow the chosen format even
            // when the selection did not change.
            AdapterFormatComboBox_SelectedIndexChanged(m_adapterFormatComboBox, EventArgs.Empty);

            // Resolution
            int resWidth = m_graphicsDeviceSettings.presentParams.BackBufferWidth;
            int resHeight = m_graphicsDeviceSettings.presentParams.BackBufferHeight;
            // In windowed mode the list built by the format handler is replaced by the single
            // desktop size, for example one 1920 x 1080 entry. In either mode the current size is
            // then reselected and the resolution handler rerun, so the refresh list matches the
            // final size.
            if (windowed)
            {
                m_resolutionComboBox.Items.Clear();
                AddResolution((short)resWidth, (short)resHeight);
            }

            if (m_resolutions.ContainsKey(resWidth)
                && m_resolutions[resWidth].ContainsKey(resHeight))
            {
                Resolution res = m_resolutions[resWidth][resHeight];
                if (m_resolutionComboBox.Items.Contains(res))
                    m_resolutionComboBox.SelectedItem = res;
            }

            ResolutionComboBox_SelectedIndexChanged(m_resolutionComboBox, EventArgs.Empty);
        }

        /// <summary>
        /// Records the back-buffer format. Then, for the device combo that matches the windowed
        /// choice, the adapter format and this back-buffer format, it rebuilds the depth-stencil
        /// list and runs its handler. When no combo matches, the depth, multisample and
        /// anti-aliasing lists keep their previous contents.
        /// </summary>
        private void BackBufferFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_backBufferFormatComboBox.SelectedItem != null)
                m_graphicsDeviceSettings.presentParams.BackBufferFormat = (Format)m_backBufferFormatComboBox.SelectedItem;

            EnumDeviceInformation enumDeviceInfo = GetCurrentDeviceInfo();
            Format adapterFormat = m_graphicsDeviceSettings.AdapterFormat;
            Format backBufferFormat = m_graphicsDeviceSettings.presentParams.BackBufferFormat;

            foreach (EnumDeviceSettingsCombo deviceCombo in enumDeviceInfo.deviceSettingsList)
            {
                if (deviceCombo.IsWindowed == m_graphicsDeviceSettings.presentParams.Windowed &&
                    deviceCombo.AdapterFormat == adapterFormat && deviceCombo.BackBufferFormat == backBufferFormat)
                {
                    // depth/stencil combo box
                    m_depthStencilFormatComboBox.Items.Clear();
                    // The depth list is enabled only when the settings use an automatic depth
                    // buffer. BuildValidDeviceSettings turns that on whenever its chosen combo
                    // lists any depth format.
                    m_depthStencilFormatComboBox.Enabled = m_graphicsDeviceSettings.presentParams.EnableAutoDepthStencil;
                    if (m_graphicsDeviceSettings.presentParams.EnableAutoDepthStencil)
                    {
                        foreach (DepthFormat depthStencilFormat in deviceCombo.depthStencilFormatList)
                        {
                            if (m_depthStencilFormatComboBox.Items.Contains(depthStencilFormat) == false)
                                m_depthStencilFormatComboBox.Items.Add(depthStencilFormat);
                        }

                        // Depth preference is D24S8, then D24X8, then the current format, then the
                        // first listed.
                        if (m_depthStencilFormatComboBox.Items.Contains(DepthFormat.D24S8))
                            m_depthStencilFormatComboBox.SelectedItem = DepthFormat.D24S8;
                        else if (m_depthStencilFormatComboBox.Items.Contains(DepthFormat.D24X8))
                            m_depthStencilFormatComboBox.SelectedItem = DepthFormat.D24X8;
                        else if (m_depthStencilFormatComboBox.Items.Contains(m_graphicsDeviceSettings.presentParams.AutoDepthStencilFormat))
                            m_depthStencilFormatComboBox.SelectedItem = m_graphicsDeviceSettings.presentParams.AutoDepthStencilFormat;
                        else if (m_depthStencilFormatComboBox.Items.Count > 0)
                            m_depthStencilFormatComboBox.SelectedItem = m_depthStencilFormatComboBox.Items[0];
                    }
                    else
                    {
                        // Without an automatic depth buffer, a bracketed NOTUSED placeholder
                        // string is the only item.
                        string itemString = string.Format("({0})", RemapStrings.Instance.RemapString("NOTUSED"));
                        if (m_depthStencilFormatComboBox.Items.Contains(itemString) == false)
                            m_depthStencilFormatComboBox.Items.Add(itemString);
                    }

                    DepthStencilFormatComboBox_SelectedIndexChanged(m_depthStencilFormatComboBox, e);
                }
            }
        }

        /// <summary>
        /// Records the depth format, but only while the automatic depth buffer is on. Then rebuilds
        /// the multisample type list for the current combo, and the anti-aliasing list from it. A
        /// multisample type is listed only when the combo records no conflict between it and the
        /// selected depth format; with nothing selected, DepthFormat.Unknown is used for that test.
        /// </summary>
        private void DepthStencilFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            DepthFormat selectedDepthFormat = DepthFormat.Unknown;
            if (m_depthStencilFormatComboBox.SelectedItem != null)
                selectedDepthFormat = (DepthFormat)m_depthStencilFormatComboBox.SelectedItem;

            if (m_graphicsDeviceSettings.presentParams.EnableAutoDepthStencil)
                m_graphicsDeviceSettings.presentParams.AutoDepthStencilFormat = selectedDepthFormat;

            // The combo is looked up by adapter, device type, adapter format, back-buffer format
            // and windowed flag, all of which the earlier handlers have set.
            EnumDeviceSettingsCombo enumDeviceSettingsCombo = GetCurrentDeviceSettingsCombo();

            m_multiSampleTypeComboBox.Items.Clear();
            foreach (MultiSampleType type in enumDeviceSettingsCombo.multiSampleTypeList)
            {
                // NonMaskable is never offered, here or as an anti-aliasing option.
                if (type == MultiSampleType.NonMaskable)
                    continue;

                bool foundConflict = false;

                foreach (EnumDepthStencilMultisampleConflict conflict in enumDeviceSettingsCombo.depthStencilConflictList)
                {
                    if (conflict.DepthStencilFormat == selectedDepthFormat &&
                        conflict.MultisampleType == type)
                    {
                        foundConflict = true;
                        break;
                    }
                }

                if (foundConflict == false)
                {
                    MultiSampleTypeDescription typeDescription = GetMultiSampleTypeDescription(type);
                    if (m_multiSampleTypeComboBox.Items.Contains(typeDescription) == false)
                        m_multiSampleTypeComboBox.Items.Add(typeDescription);
                }
            }

            // The current multisample type is kept when still listed; otherwise the first listed
            // type is chosen. The type handler then rebuilds the quality list.
            MultiSampleTypeDescription selectedTypeDescription = GetMultiSampleTypeDescription(m_graphicsDeviceSettings.presentParams.MultiSample);
            if (m_multiSampleTypeComboBox.Items.Contains(selectedTypeDescription))
                m_multiSampleTypeComboBox.SelectedItem = selectedTypeDescription;
            else if (m_multiSampleTypeComboBox.Items.Count > 0)
                m_multiSampleTypeComboBox.SelectedItem = m_multiSampleTypeComboBox.Items[0];

            MultiSampleTypeComboBox_SelectedIndexChanged(m_multiSampleTypeComboBox, e);

            //////////
            // anti-aliasing
            //////////

            EnumAdapterInformation adapterInformation = GetCurrentAdapterInfo();

            // Simple anti-aliasing options are added for each type in the type box, one per
            // matching entry in the combo's list. Each is named OFF for None and NX MSAA otherwise
            // (4X MSAA for FourSamples), always uses quality 0, and has Index equal to the type's
            // integer and VendorID -1. An option matching the current type and quality is
            // selected.
            m_antiAliasingLevelComboBox.Items.Clear();
            foreach (MultiSampleTypeDescription type in m_multiSampleTypeComboBox.Items)
            {
                if (type.MultiSampleType != MultiSampleType.NonMaskable)
                {
                    // multiSampleTypeList and multiSampleQualityList are parallel: entry i of the
                    // quality list is the number of quality levels for type i.
                    for (int sampleQuality = 0; sampleQuality < enumDeviceSettingsCombo.multiSampleTypeList.Count; sampleQuality++)
                    {
                        MultiSampleType actualMultiSampleType = (MultiSampleType)enumDeviceSettingsCombo.multiSampleTypeList[sampleQuality];

                        if (actualMultiSampleType == type.MultiSampleType &&
                            (int)enumDeviceSettingsCombo.multiSampleQualityList[sampleQuality] >= 0)
                        {
                            string name;
                            if (type.MultiSampleType == MultiSampleType.None)
                                name = RemapStrings.Instance.RemapString("OFF");
                            else
                                name = string.Format("{0}X MSAA", (int)type.MultiSampleType);                            

                            AntiAliasingOption option = new AntiAliasingOption((int)type.MultiSampleType, name, type.MultiSampleType, 0, -1);
                            m_antiAliasingLevelComboBox.Items.Add(option);

                            if (option.MultiSampleType == m_graphicsDeviceSettings.presentParams.MultiSample
                                && option.MultiSampleQuality == m_graphicsDeviceSettings.presentParams.MultiSampleQuality)
                            {
                                m_antiAliasingLevelComboBox.SelectedItem = option;
                            }
                        }
                    }
                }
            }

            // Extended options are offered only when the adapter's vendor ID equals the option's
            // VendorID and the device reports more quality levels for that sample type than the
            // quality the option needs. For example, "8X CSAA" needs FourSamples at quality 2, so
            // 3 quality levels (0 to 2) for four samples qualify.
            foreach (AntiAliasingOption extendedOption in s_antiAliasingOptions)
            {
                int maxAvailableQuality = 0;
                for (int sampleQuality = 0; sampleQuality < enumDeviceSettingsCombo.multiSampleTypeList.Count; sampleQuality++)
                {
                    MultiSampleType type = (MultiSampleType)enumDeviceSettingsCombo.multiSampleTypeList[sampleQuality];
                    if (type == extendedOption.MultiSampleType)
                    {
                        maxAvailableQuality = (int)enumDeviceSettingsCombo.multiSampleQualityList[sampleQuality];
                        bool vendorIsValid = extendedOption.VendorID == adapterInformation.AdapterInformation.VendorId;

                        if (maxAvailableQuality > extendedOption.MultiSampleQuality
                            && vendorIsValid)
                        {
                            // remove any conflicting itemes
                            for (int conflictCheck = 0; conflictCheck < m_antiAliasingLevelComboBox.Items.Count; )
                            {
                                // Any option with the same type and quality is removed before the
                                // extended one is added. For example, 8XQ CSAA uses EightSamples
                                // at quality 0, so it replaces the plain 8X MSAA entry, while
                                // options at quality 2 or 4 replace nothing from the plain list.
                                // The index advances only when nothing was removed, since Remove
                                // shifts later items down.
                                AntiAliasingOption conflictOption = (AntiAliasingOption)m_antiAliasingLevelComboBox.Items[conflictCheck];
                                if (conflictOption.MultiSampleQuality == extendedOption.MultiSampleQuality
                                    && conflictOption.MultiSampleType == extendedOption.MultiSampleType)
                                {
                                    m_antiAliasingLevelComboBox.Items.Remove(conflictOption);
                                }
                                else
                                {
                                    ++conflictCheck;
                                }
                            }

                            // Extended options are added after the plain ones, so the list shows
                            // the plain levels first and then the extended ones in
                            // s_antiAliasingOptions order.
                            m_antiAliasingLevelComboBox.Items.Add(extendedOption);

                            if (extendedOption.MultiSampleType == m_graphicsDeviceSettings.presentParams.MultiSample
                                && extendedOption.MultiSampleQuality == m_graphicsDeviceSettings.presentParams.MultiSampleQuality)
                            {
                                m_antiAliasingLevelComboBox.SelectedItem = extendedOption;
                            }
                        }
                    }
                }
            }

            // With nothing matched, the last item is chosen. For example, OFF, 2X MSAA, 4X MSAA
            // picks 4X MSAA, and on an adapter with extended options the last extended one is
            // picked. An empty list clears m_canShowSimpleAntiAliasing, and nothing in this class
            // sets it back to true.
            if (m_antiAliasingLevelComboBox.SelectedItem == null)
            {
                int aaCount = m_antiAliasingLevelComboBox.Items.Count;
                if (aaCount > 0)
                    m_antiAliasingLevelComboBox.SelectedItem = m_antiAliasingLevelComboBox.Items[aaCount - 1];
                else
                {
                    m_canShowSimpleAntiAliasing = false;
                }
            }
            // The handler runs even in custom mode; there it changes nothing, because it acts only
            // when custom anti-aliasing is off.
            AntiAliasingLevelComboBox_SelectedIndexChanged(m_antiAliasingLevelComboBox, EventArgs.Empty);
        }

        /// <summary>
        /// Records the chosen type, finds its quality-level count in the current combo, and lists
        /// the quality indexes from 0 to the count minus one, keeping the current quality when it
        /// is still listed. For example, a count of 3 gives 0, 1 and 2. With no type selected, the
        /// lookup uses None and the type in the settings is left as it was.
        /// </summary>
        private void MultiSampleTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MultiSampleType selectedMultiSampleType = MultiSampleType.None;

            if (m_multiSampleTypeComboBox.SelectedItem != null)
            {
                selectedMultiSampleType = ((MultiSampleTypeDescription)m_multiSampleTypeComboBox.SelectedItem).MultiSampleType;
                m_graphicsDeviceSettings.presentParams.MultiSample = selectedMultiSampleType;
            }

            EnumDeviceSettingsCombo enumDeviceSettingsCombo = GetCurrentDeviceSettingsCombo();
            int qualityLevelCount = 0;

            // If a type appears more than once in the combo's list, the count of the last entry is
            // used.
            for (int i = 0; i < enumDeviceSettingsCombo.multiSampleTypeList.Count; i++)
            {
                MultiSampleType type = (MultiSampleType)enumDeviceSettingsCombo.multiSampleTypeList[i];
                if (type == selectedMultiSampleType)
                {
                    qualityLevelCount = (int)enumDeviceSettingsCombo.multiSampleQualityList[i];
                }
            }

            m_multisampleQualityComboBox.Items.Clear();
            for (int qualityLevel = 0; qualityLevel < qualityLevelCount; qualityLevel++)
            {
                if (m_multisampleQualityComboBox.Items.Contains(qualityLevel) == false)
                    m_multisampleQualityComboBox.Items.Add(qualityLevel);
            }

            if (m_multisampleQualityComboBox.Items.Contains(m_graphicsDeviceSettings.presentParams.MultiSampleQuality))
                m_multisampleQualityComboBox.SelectedItem = m_graphicsDeviceSettings.presentParams.MultiSampleQuality;
            else if (m_multisampleQualityComboBox.Items.Count > 0)
                m_multisampleQualityComboBox.SelectedItem = m_multisampleQualityComboBox.Items[0];

            MultisampleQualityComboBox_SelectedIndexChanged(m_multisampleQualityComboBox, e);
        }

        /// <summary>
        /// Only copies the chosen quality index into presentParams.
        /// </summary>
        private void MultisampleQualityComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_multisampleQualityComboBox.SelectedItem != null)
                m_graphicsDeviceSettings.presentParams.MultiSampleQuality = (int)m_multisampleQualityComboBox.SelectedItem;
        }

        /// <summary>
        /// In simple mode, turns the chosen option into a multisample type and quality by selecting
        /// them in the advanced boxes and running their handlers, so presentParams receives the
        /// option's values. For example, 16X CSAA selects FourSamples where the type list has it,
        /// then quality 4. The option is offered only when the device's level count for that type
        /// exceeds 4.
        /// </summary>
        private void AntiAliasingLevelComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_antiAliasingLevelComboBox.SelectedItem != null && m_customAACheckBox.Checked == false)
            {
                AntiAliasingOption option = (AntiAliasingOption)m_antiAliasingLevelComboBox.SelectedItem;
                MultiSampleTypeDescription typeDescription = GetMultiSampleTypeDescription(option.MultiSampleType);
                if (m_multiSampleTypeComboBox.Items.Contains(typeDescription))
                    m_multiSampleTypeComboBox.SelectedItem = typeDescription;
                // The type handler rebuilds the quality list for the new type before the option's
                // quality is looked up in it.
                MultiSampleTypeComboBox_SelectedIndexChanged(m_multiSampleTypeComboBox, EventArgs.Empty);

                if (m_multisampleQualityComboBox.Items.Contains(option.MultiSampleQuality))
                    m_multisampleQualityComboBox.SelectedItem = option.MultiSampleQuality;
                MultisampleQualityComboBox_SelectedIndexChanged(m_multisampleQualityComboBox, EventArgs.Empty);                
            }
        }

        /// <summary>
        /// With custom on, the preset slider is locked and the effect sliders and shader box are
        /// enabled. With custom off, the preset is applied again, overwriting any custom effect
        /// values.
        /// </summary>
        private void CustomGraphicalQualityCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_graphicalQualityTrackBar.Enabled = m_customGraphicalQualityCheckBox.Checked == false;
            m_advancedGraphicsPanel.Enabled = m_customGraphicalQualityCheckBox.Checked == true;
            if (m_customGraphicalQualityCheckBox.Checked)
            {
                m_shaderLevelComboBox.Enabled = true;
            }
            else
            {
                GraphicalQualityTrackBar_TrackBarScroll(m_graphicalQualityTrackBar, e);
            }
        }

        /// <summary>
        /// Applies one of four presets to the effect sliders and the shader box; a value outside 0
        /// to 3 changes nothing. Presets 0 and 1 lock the shader box on the first listed version
        /// with major 2. Presets 2 and 3 enable it and pick the highest major, stopping early at
        /// m_preferredShaderVersion. For example, with items in the order 2.0, 3.0 and a preference
        /// of 2, 2.0 is chosen and the loop stops; with a preference of 3 it goes on to 3.0.
        /// </summary>
        private void GraphicalQualityTrackBar_TrackBarScroll(object sender, EventArgs e)
        {
            int quality = m_graphicalQualityTrackBar.Value;

            switch (quality)
            {
                case 0:
                    m_shadowTrackBar.Value = (int)GraphicalQuality.Off;
                    m_reflectionsTrackBar.Value = (int)GraphicalQuality.Off;
                    m_trackTrackBar.Value = (int)TrackQuality.Lowest;
                    m_texturesTrackBar.Value = (int)TexturesQuality.Lowest;
                    m_shadersTrackBar.Value = (int)ShaderQuality.Low;
                    m_drawDistanceTrackBar.Value = (int)DrawDistanceQuality.Low;
                    m_particlesTrackBar.Value = (int)ParticleQuality.Off;
                    m_rearViewMirrorTrackBar.Value = (int)RearViewMirrorQuality.Off;
                    m_mudTrackBar.Value = (int)MudQuality.Off;
                    m_shaderLevelComboBox.Enabled = false;
                    foreach (Version version in m_shaderLevelComboBox.Items)
                    {
                        if (version.Major == 2)
                        {
                            m_shaderLevelComboBox.SelectedItem = version;
                            break;
                        }
                    }
                    break;

                // Preset 1 differs from preset 0 by turning shadows, reflections, shaders, draw
                // distance and rear-view mirror to Normal, and track, textures and particles to
                // Low. Mud stays off.
                case 1:
                    m_shadowTrackBar.Value = (int)GraphicalQuality.Normal;
                    m_reflectionsTrackBar.Value = (int)GraphicalQuality.Normal;
                    m_trackTrackBar.Value = (int)TrackQuality.Low;
                    m_texturesTrackBar.Value = (int)TexturesQuality.Low;
                    m_shadersTrackBar.Value = (int)ShaderQuality.Normal;
                    m_drawDistanceTrackBar.Value = (int)DrawDistanceQuality.Normal;
                    m_particlesTrackBar.Value = (int)ParticleQuality.Low;
                    m_rearViewMirrorTrackBar.Value = (int)RearViewMirrorQuality.Normal;
                    m_mudTrackBar.Value = (int)MudQuality.Off;
                    m_shaderLevelComboBox.Enabled = false;
                    foreach (Version version in m_shaderLevelComboBox.Items)
                    {
                        if (version.Major == 2)
                        {
                            m_shaderLevelComboBox.SelectedItem = version;
                            break;
                        }
                    }
                    break;
                // Preset 2 raises track, textures and particles to Normal and turns mud on. It is
                // the first preset that leaves the shader box enabled.
                case 2:
                    m_shadowTrackBar.Value = (int)GraphicalQuality.Normal;
                    m_reflectionsTrackBar.Value = (int)GraphicalQuality.Normal;
                    m_trackTrackBar.Value = (int)TrackQuality.Normal;
                    m_texturesTrackBar.Value = (int)TexturesQuality.Normal;
                    m_shadersTrackBar.Value = (int)ShaderQuality.Normal;
                    m_drawDistanceTrackBar.Value = (int)DrawDistanceQuality.Normal;
                    m_particlesTrackBar.Value = (int)ParticleQuality.Normal;
                    m_rearViewMirrorTrackBar.Value = (int)RearViewMirrorQuality.Normal;
                    m_mudTrackBar.Value = (int)MudQuality.On;
                    m_shaderLevelComboBox.Enabled = true;
                    // m_preferredShaderVersion is 0 until a shader version is chosen, and no major
                    // version matches 0. Until then the search ends on the highest major in the
                    // list.
                    int highestShaderVersion = 0;
                    foreach (Version version in m_shaderLevelComboBox.Items)
                    {
                        if(version.Major > highestShaderVersion)
                        {
                            highestShaderVersion = version.Major;
                            m_shaderLevelComboBox.SelectedItem = version;
                            if (highestShaderVersion == m_preferredShaderVersion)
                                break;
                        }
                    }
                    
                    break;
                // Preset 3 raises shadows, reflections, track, draw distance and rear-view mirror
                // to their High levels. Textures, shaders, particles and mud stay as in preset 2.
                case 3:
                    m_shadowTrackBar.Value = (int)GraphicalQuality.High;
                    m_reflectionsTrackBar.Value = (int)GraphicalQuality.High;
                    m_trackTrackBar.Value = (int)TrackQuality.High;
                    m_texturesTrackBar.Value = (int)TexturesQuality.Normal;
                    m_shadersTrackBar.Value = (int)ShaderQuality.Normal;
                    m_drawDistanceTrackBar.Value = (int)DrawDistanceQuality.High;
                    m_particlesTrackBar.Value = (int)ParticleQuality.Normal;
                    m_rearViewMirrorTrackBar.Value = (int)RearViewMirrorQuality.High;
                    m_mudTrackBar.Value = (int)MudQuality.On;
                    m_shaderLevelComboBox.Enabled = true;
                    highestShaderVersion = 0;
                    foreach (Version version in m_shaderLevelComboBox.Items)
                    {
                        if (version.Major > highestShaderVersion)
                        {
                            highestShaderVersion = version.Major;
                            m_shaderLevelComboBox.SelectedItem = version;
                            if (highestShaderVersion == m_preferredShaderVersion)
                                break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Any scroll of an effect slider switches to custom quality; the slider keeps the value
        /// just chosen.
        /// </summary>
        private void GraphicElementTrackBar_TrackBarScroll(object sender, EventArgs e)
        {
            SetCustomGraphicalQuality();
        }

        /// <summary>
        /// With custom on, the level box is locked and the advanced type and quality boxes are
        /// enabled. With custom off, the selected level is applied again, overwriting the advanced
        /// values in presentParams.
        /// </summary>
        private void CustomAACheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_antiAliasingLevelComboBox.Enabled = m_customAACheckBox.Checked == false;
            m_advancedAAPanel.Enabled = m_customAACheckBox.Checked == true;

            if (m_antiAliasingLevelComboBox.Enabled)
            {
                AntiAliasingLevelComboBox_SelectedIndexChanged(m_antiAliasingLevelComboBox, EventArgs.Empty);
            }
        }

        #region Helper methods
        /// <summary>
        /// Remembers the major number of the chosen version; presets 2 and 3 stop their search at
        /// it, and SaveSettingsToIni reads the selection.
        /// </summary>
        private void ShaderLevelComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if( m_shaderLevelComboBox.SelectedItem != null )
            {
                Version shaderVersion = (Version)m_shaderLevelComboBox.SelectedItem;
                m_preferredShaderVersion = shaderVersion.Major;
            }
        }

        /// <summary>
        /// Adapter list entry. As a struct it compares by field values, so the Contains check in
        /// the constructor treats two entries as equal only when both fields are equal.
        /// </summary>
        struct DisplayAdapterDescription
        {
            public EnumAdapterInformation AdapterInformation;
            public uint AdapterOrdinal;

            public DisplayAdapterDescription(EnumAdapterInformation info, uint adapterOrdinal)
            {
                AdapterInformation = info;
                AdapterOrdinal = adapterOrdinal;
            }

            /// <summary>
            /// The combo box shows this text.
            /// </summary>
            public override string ToString()
            {
                return AdapterInformation.UniqueDescription;
            }
        }

        /// <summary>
        /// A class, so it compares by reference. AddResolution keeps exactly one instance per size
        /// in m_resolutions, which lets Contains and SelectedItem find a size again after the list
        /// is rebuilt.
        /// </summary>
        class Resolution
        {
            public Resolution(short width, short height)
            {
                Width = width;
                Height = height;
            }

            public override string ToString()
            {
                // Shown as, for example, 1024 x 768.
                return string.Format("{0} x {1}", Width, Height);
            }

            public short Width;
            public short Height;
        }

        /// <summary>
        /// One entry of the anti-aliasing level list. Index is the value stored under the
        /// AntiAliasingLevel key, and MultiSampleType and MultiSampleQuality are what
        /// AntiAliasingLevelComboBox_SelectedIndexChanged applies. VendorID matters only for the
        /// entries in s_antiAliasingOptions, and Name is the text shown.
        /// </summary>
        struct AntiAliasingOption
        {
            public MultiSampleType MultiSampleType;
            public int MultiSampleQuality;
            public string Name;
            public int VendorID;            
            public int Index;

            public AntiAliasingOption(int index, string name, MultiSampleType multiSampleType, int multiSampleQuality, int vendorID)
            {
                Index = index;
                MultiSampleType = multiSampleType;
                MultiSampleQuality = multiSampleQuality;
                Name = name;
                VendorID = vendorID;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Entry of the multisample type box. It shows NONE for no multisampling, and otherwise the
        /// sample count followed by the AASAMPLES string. As a struct it compares by its one field.
        /// </summary>
        struct MultiSampleTypeDescription
        {
            public MultiSampleType MultiSampleType;

            public MultiSampleTypeDescription(MultiSampleType mst)
            {
                MultiSampleType = mst;
            }

            public override string ToString()
            {
                string str;
                if (MultiSampleType == MultiSampleType.None)
                    str = RemapStrings.Instance.RemapString("NONE");
                else
                    str = String.Format("{0} {1}", (int)MultiSampleType, RemapStrings.Instance.RemapString("AASAMPLES"));
                return str;
            }
        }

        /// <summary>
        /// Entry of the refresh list. A rate of 0, which BuildValidDeviceSettings gives windowed
        /// settings, is shown with the DEFAULT string.
        /// </summary>
        struct RefreshRateDescription
        {
            public int RefreshRate;
        
            public RefreshRateDescription(int refreshRate)
            {
                RefreshRate = refreshRate;
            }

            public override string ToString()
            {
                string str;
                if (RefreshRate == 0)
                    str = RemapStrings.Instance.RemapString("DEFAULT");
                else
                    str = String.Format("{0} Hz", RefreshRate);
                return str;
            }
        }
        #endregion

        #region Helper data
        /// <summary>
        /// These static arrays are built through RemapStrings when the type is first initialised,
        /// before the static constructor and before the first control is created, so
        /// RemapStrings.Instance must be usable by then. The preset array has four entries, one per
        /// case of the preset switch.
        /// </summary>
        private static string[] s_graphicalQualityDescriptions = { RemapStrings.Instance.RemapString("LOWEST"), 
            RemapStrings.Instance.RemapString("LOW"), 
            RemapStrings.Instance.RemapString("NORMAL"), 
            RemapStrings.Instance.RemapString("HIGH") };
        private static string[] s_shadowDescriptions = { RemapStrings.Instance.RemapString("OFF"), 
            RemapStrings.Instance.RemapString("NORMAL"), 
            RemapStrings.Instance.RemapString("HIGH") };
        private static string[] s_reflectionDescriptions = { RemapStrings.Instance.RemapString("OFF"), 
            RemapStrings.Instance.RemapString("NORMAL"), 
            RemapStrings.Instance.RemapString("HIGH") };
        private static string[] s_trackDescriptions = { RemapStrings.Instance.RemapString("LOWEST"), 
            RemapStrings.Instance.RemapString("LOW"), 
            RemapStrings.Instance.RemapString("NORMAL"), 
            RemapStrings.Instance.RemapString("HIGH") };
        private static string[] s_textureDescriptions = { RemapStrings.Instance.RemapString("LOWEST"), 
            RemapStrings.Instance.RemapString("LOW"), 
            RemapStrings.Instance.RemapString("NORMAL") };
        private static string[] s_shaderDescriptions = { RemapStrings.Instance.RemapString("LOW"), 
            RemapStrings.Instance.RemapString("NORMAL") };
        private static string[] s_drawDistanceDescriptions = { RemapStrings.Instance.RemapString("LOW"), 
            RemapStrings.Instance.RemapString("NORMAL"), 
            RemapStrings.Instance.RemapString("HIGH") };
        private static string[] s_particleDescriptions = { RemapStrings.Instance.RemapString("OFF"), 
            RemapStrings.Instance.RemapString("LOW"), 
            RemapStrings.Instance.RemapString("NORMAL") };
        private static string[] s_rearViewMirrorDescriptions = { RemapStrings.Instance.RemapString("OFF"), 
            RemapStrings.Instance.RemapString("NORMAL"), 
            RemapStrings.Instance.RemapString("HIGH") };
        private static string[] s_mudDescriptions = { RemapStrings.Instance.RemapString("OFF"), 
            RemapStrings.Instance.RemapString("ON") };


        /// <summary>
        /// Extended anti-aliasing options, shared by all instances. The depth handler adds these
        /// struct values to the level list when the adapter qualifies.
        /// </summary>
        private static Collection<AntiAliasingOption> s_antiAliasingOptions;

        /// <summary>
        /// Fills the extended options once per type. Each entry gives Index, shown name,
        /// multisample type, quality index and vendor; for example, 16X CSAA is Index 202 at
        /// FourSamples, quality 4.
        /// </summary>
        static GraphicsOptionsControl()
        {
            if (s_antiAliasingOptions == null)
            {
                s_antiAliasingOptions = new Collection<AntiAliasingOption>();
                s_antiAliasingOptions.Add(new AntiAliasingOption(200, "8X CSAA"     , MultiSampleType.FourSamples, 2, c_nvidiaVendorID));
                s_antiAliasingOptions.Add(new AntiAliasingOption(201, "8XQ CSAA"    , MultiSampleType.EightSamples, 0, c_nvidiaVendorID));
                s_antiAliasingOptions.Add(new AntiAliasingOption(202, "16X CSAA"    , MultiSampleType.FourSamples, 4, c_nvidiaVendorID));
                s_antiAliasingOptions.Add(new AntiAliasingOption(203, "16XQ CSAA"   , MultiSampleType.EightSamples, 2, c_nvidiaVendorID));
            }
        }

        /// <summary>
        /// Cleared when the anti-aliasing rebuild finds no option. The constructor reads it to lock
        /// custom anti-aliasing on.
        /// </summary>
        private bool m_canShowSimpleAntiAliasing = true;

        /// <summary>
        /// Every adapter description in enumeration order, searched by ordinal when settings are
        /// loaded.
        /// </summary>
        private Collection<DisplayAdapterDescription> m_displayAdapterList = new Collection<DisplayAdapterDescription>();
        /// <summary>
        /// Maps width to height to Resolution. Entries are never removed, so one instance per size
        /// persists across adapter and format changes.
        /// </summary>
        private Dictionary<int, Dictionary<int, Resolution>> m_resolutions = new Dictionary<int, Dictionary<int, Resolution>>();
        /// <summary>
        /// Static cache of multisample type descriptions shared by all instances, holding one
        /// description per type.
        /// </summary>
        private static Dictionary<MultiSampleType, MultiSampleTypeDescription> s_multiSampleTypeDescriptions = new Dictionary<MultiSampleType, MultiSampleTypeDescription>();
        /// <summary>
        /// Cache of refresh descriptions. It grows by one entry per new rate and is never cleared.
        /// </summary>
        private Collection<RefreshRateDescription> m_refreshRateList = new Collection<RefreshRateDescription>();
        #endregion Helper data

        /// <summary>
        /// The settings that every handler writes into and that SaveSettingsToIni reads.
        /// GetDefaultGraphicsDeviceSettings sets them in the constructor, before any handler runs.
        /// </summary>
        private DeviceSettings m_graphicsDeviceSettings;
        /// <summary>
        /// Major shader version last chosen or loaded; starts at 0.
        /// </summary>
        private int m_preferredShaderVersion;

        #region Helper methods
        /// <summary>
        /// Creates the Resolution for a size only the first time that size is seen and reuses the
        /// cached one afterwards. The instance is added to the resolution list unless it is already
        /// there. For example, two 1024 x 768 modes at 60 and 75 Hz add one entry.
        /// </summary>
        private void AddResolution(short width, short height)
        {
            Resolution res = new Resolution(width, height);
            if (m_resolutions.ContainsKey(width) == false)
                m_resolutions[width] = new Dictionary<int, Resolution>();
            if (m_resolutions[width].ContainsKey(height) == false)
            {
                m_resolutions[width][height] = res;
            }
            else
            {
                res = m_resolutions[width][height];
            }

            if (m_resolutionComboBox.Items.Contains(res) == false)
                m_resolutionComboBox.Items.Add(res);
        }

        /// <summary>
        /// Linear search of m_refreshRateList. An unseen rate gets a new description, which is
        /// cached and returned. Since the type is a struct, callers get copies that still compare
        /// equal by rate.
        /// </summary>
        private RefreshRateDescription GetRefreshRateDescription(int rateInHertz)
        {
            foreach (RefreshRateDescription desc in m_refreshRateList)
            {
                if (desc.RefreshRate == rateInHertz)
                    return desc;
            }

            RefreshRateDescription noneFoundDesc = new RefreshRateDescription(rateInHertz);
            m_refreshRateList.Add(noneFoundDesc);
            return noneFoundDesc;
        }

        /// <summary>
        /// Same caching as for refresh rates, but keyed by type in a static dictionary.
        /// </summary>
        private MultiSampleTypeDescription GetMultiSampleTypeDescription(MultiSampleType mst)
        {
            if (s_multiSampleTypeDescriptions.ContainsKey(mst))
            {
                return s_multiSampleTypeDescriptions[mst];
            }
            else
            {
                MultiSampleTypeDescription desc = new MultiSampleTypeDescription(mst);
                s_multiSampleTypeDescriptions[mst] = desc;
                return desc;
            }
        }

        /// <summary>
        /// These three lookups depend on the fields of m_graphicsDeviceSettings that earlier
        /// handlers have set. That is why each handler writes its selection before calling the next
        /// one.
        /// </summary>
        private  EnumAdapterInformation GetCurrentAdapterInfo()
        {
            return Enumeration.GetAdapterInformation(m_graphicsDeviceSettings.AdapterOrdinal);
        }

        private EnumDeviceInformation GetCurrentDeviceInfo()
        {
            return Enumeration.GetDeviceInfo(m_graphicsDeviceSettings.AdapterOrdinal, m_graphicsDeviceSettings.DeviceType);
        }

        /// <summary>
        /// Needs all five keys: adapter ordinal, device type, adapter format, back-buffer format
        /// and windowed flag.
        /// </summary>
        private EnumDeviceSettingsCombo GetCurrentDeviceSettingsCombo()
        {
            return Enumeration.GetDeviceSettingsCombo(m_graphicsDeviceSettings.AdapterOrdinal,
                                                        m_graphicsDeviceSettings.DeviceType,
                                                        m_graphicsDeviceSettings.AdapterFormat,
                                                        m_graphicsDeviceSettings.presentParams.BackBufferFormat,
                                                        m_graphicsDeviceSettings.presentParams.Windowed);
        }

        /// <summary>
        /// Checks the custom box and calls its handler directly, so the panels switch even when the
        /// box was already checked.
        /// </summary>
        private void SetCustomGraphicalQuality()
        {
            m_customGraphicalQualityCheckBox.Checked = true;
            CustomGraphicalQualityCheckBox_CheckedChanged(m_customGraphicalQualityCheckBox, EventArgs.Empty);
        }

        private bool CanShowSimpleAntiAliasing()
        {
            return m_canShowSimpleAntiAliasing;
        }

        /// <summary>
        /// Picks the starting configuration. A request for adapter 0, full screen at 640 by 480 is
        /// matched against every enumerated combo: adapter and windowed flag must match exactly,
        /// the resolution is taken as close as possible, and everything else defaults. On failure
        /// it shows an error box and asks the application to exit. Otherwise vertex processing
        /// flags are adjusted from the chosen device's caps, and the device type is set to
        /// Hardware.
        /// </summary>
        private void GetDefaultGraphicsDeviceSettings()
        {
            MatchOptions matchOptions;

            matchOptions.AdapterOrdinal = MatchType.PreserveInput;
            matchOptions.DeviceType = MatchType.IgnoreInput;
            matchOptions.Windowed = MatchType.PreserveInput;
            matchOptions.AdapterFormat = MatchType.IgnoreInput;
            matchOptions.VertexProcessing = MatchType.IgnoreInput;
            matchOptions.Resolution = MatchType.ClosestToInput;
            matchOptions.BackBufferFormat = MatchType.IgnoreInput;
            matchOptions.BackBufferCount = MatchType.IgnoreInput;
            matchOptions.MultiSample = MatchType.IgnoreInput;
            matchOptions.SwapEffect = MatchType.IgnoreInput;
            matchOptions.DepthFormat = MatchType.IgnoreInput;
            matchOptions.StencilFormat = MatchType.IgnoreInput;
            matchOptions.PresentFlags = MatchType.IgnoreInput;
            matchOptions.RefreshRate = MatchType.IgnoreInput;
            matchOptions.PresentInterval = MatchType.IgnoreInput;

            m_graphicsDeviceSettings = new DeviceSettings();
            m_graphicsDeviceSettings.presentParams = new PresentParameters();
            m_graphicsDeviceSettings.AdapterOrdinal = 0;
            m_graphicsDeviceSettings.presentParams.Windowed = false;
            m_graphicsDeviceSettings.presentParams.BackBufferWidth = 640;
            m_graphicsDeviceSettings.presentParams.BackBufferHeight = 480;

            try
            {
                // Throws NoCompatibleDevicesException when no combo passes the preserve checks or
                // no display mode is close enough; any exception is handled below.
                m_graphicsDeviceSettings = FindValidDeviceSettings(m_graphicsDeviceSettings, matchOptions);
            }
            catch (Exception e)
            {
                // Shows the remapped failure message followed by the exception text. The settings
                // remain the 640 by 480 request built above.
                MessageBox.Show(this, RemapStrings.Instance.RemapString("FAILEDTOFINDVALIDDEVICESETTINGS") + "\n" + e.Message, RemapStrings.Instance.RemapString("ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            // Caps are read for the device type the search chose, before that type is overwritten
            // with Hardware below.
            Caps caps = Manager.GetDeviceCaps((int)m_graphicsDeviceSettings.AdapterOrdinal, m_graphicsDeviceSettings.DeviceType);

            ModifyDeviceSettings(m_graphicsDeviceSettings, caps);

            m_graphicsDeviceSettings.DeviceType = DeviceType.Hardware; // don't support anything soft
        }

        /// <summary>
        /// Chooses vertex processing from the caps. It is software when hardware transform and
        /// lighting is missing or the vertex shader version is below 1.1; otherwise it is hardware,
        /// with a pure device added when supported. For example, a device with hardware transform
        /// and lighting but vertex shader 1.0 gets software processing and no pure device.
        /// </summary>
        public void ModifyDeviceSettings(DeviceSettings settings, Caps caps)
        {
            DeviceCaps devCaps = caps.DeviceCaps;

            if (!devCaps.SupportsHardwareTransformAndLight || caps.VertexShaderVersion < new Version(1, 1))
                settings.BehaviorFlags = CreateFlags.SoftwareVertexProcessing;
            else
                settings.BehaviorFlags = CreateFlags.HardwareVertexProcessing;

            if (caps.DeviceCaps.SupportsPureDevice)
            {
                if ((settings.BehaviorFlags & CreateFlags.HardwareVertexProcessing) != 0)
                    settings.BehaviorFlags |= CreateFlags.PureDevice;
            }
        }
        
        /// <summary>
        /// Finds the best device combo for the request. A target is built from the request, every
        /// combo of every adapter and device is ranked against it, and the highest wins, with ties
        /// keeping the first one found. Windowed combos whose adapter format differs from the
        /// desktop format are skipped, and so are combos that break a PreserveInput option.
        /// Rankings are never negative, so the best stays -1 only when nothing was ranked.
        /// </summary>
        private DeviceSettings FindValidDeviceSettings(DeviceSettings settings, MatchOptions match)
        {
            DeviceSettings validDeviceSettings = BuildOptimalDeviceSettings(settings, match);            
            float bestRanking = -1;
            EnumDeviceSettingsCombo bestDeviceSettingsCombo = new EnumDeviceSettingsCombo();

            for (int adapterOrd = 0; adapterOrd < Enumeration.AdapterInformationList.Count; adapterOrd++)
            {
                EnumAdapterInformation adapterInfo = Enumeration.AdapterInformationList[adapterOrd] as EnumAdapterInformation;

                DisplayMode adapterDesktopDisplayMode = Manager.Adapters[(int)adapterInfo.AdapterOrdinal].CurrentDisplayMode;
                                                                                                    
                for (int deviceInfoIndex = 0; deviceInfoIndex < adapterInfo.deviceInfoList.Count; deviceInfoIndex++)
                {
                    EnumDeviceInformation enumDeviceInfo = adapterInfo.deviceInfoList[deviceInfoIndex] as EnumDeviceInformation;

                    for (int deviceSettingsComboIndex = 0; deviceSettingsComboIndex < enumDeviceInfo.deviceSettingsList.Count; deviceSettingsComboIndex++)
                    {
                        EnumDeviceSettingsCombo deviceSettingsCombo = enumDeviceInfo.deviceSettingsList[deviceSettingsComboIndex] as EnumDeviceSettingsCombo;

                        // Windowed rendering uses the desktop's format, so other adapter formats
                        // cannot work windowed.
                        if (deviceSettingsCombo.IsWindowed
                            && deviceSettingsCombo.AdapterFormat != adapterDesktopDisplayMode.Format)
                            continue;

                        // Check if exact match is requested, if so skip if not found:
                        if (DoesDeviceComboMatchPreserveOptions(deviceSettingsCombo, settings, match) == false)
                            continue;

                        float newRanking = RankDeviceCombo(deviceSettingsCombo, validDeviceSettings, adapterDesktopDisplayMode);
                        if (newRanking > bestRanking)
                        {
                            bestDeviceSettingsCombo = deviceSettingsCombo;
                            bestRanking = newRanking;
                        }
                    }
                }
            }

            // could not find a mode that matches
            if (bestRanking == -1)
                throw new NoCompatibleDevicesException();

            // The final settings are built from the winning combo, filling each value according to
            // its match option.
            return BuildValidDeviceSettings(bestDeviceSettingsCombo, settings, match);
        }

        /// <summary>
        /// Turns the winning combo into complete settings. Each value follows its match option:
        /// PreserveInput copies the request, IgnoreInput takes a default, and ClosestToInput
        /// adjusts the request to what the combo supports.
        /// </summary>
        private DeviceSettings BuildValidDeviceSettings( EnumDeviceSettingsCombo deviceCombo, DeviceSettings settings, MatchOptions matchOptions )      
        {
            DeviceSettings validSettings = new DeviceSettings();

            DisplayMode adapterDesktopDisplayMode = Manager.Adapters[(int)deviceCombo.AdapterOrdinal].CurrentDisplayMode;
            CreateFlags behaviorFlags = 0;

            // Behavior flags
            if (matchOptions.VertexProcessing == MatchType.PreserveInput)
            {
                behaviorFlags = settings.BehaviorFlags;
            }
            else if (matchOptions.VertexProcessing == MatchType.IgnoreInput)
            {
                if (deviceCombo.deviceInformation.Caps.DeviceCaps.SupportsHardwareTransformAndLight)
                    behaviorFlags |= CreateFlags.HardwareVertexProcessing;
                else
                    behaviorFlags |= CreateFlags.SoftwareVertexProcessing;
            }
            else
            {
                behaviorFlags = settings.BehaviorFlags;
                DeviceCaps deviceCaps = deviceCombo.deviceInformation.Caps.DeviceCaps;

                // if HWTnL is not available, it is not an option
                if (deviceCaps.SupportsHardwareTransformAndLight == false)
                {
                    if ((behaviorFlags & CreateFlags.HardwareVertexProcessing) != 0 ||
                        (behaviorFlags & CreateFlags.MixedVertexProcessing) != 0)
                    {
                        behaviorFlags &= ~CreateFlags.HardwareVertexProcessing;
                        behaviorFlags &= ~CreateFlags.MixedVertexProcessing;
                        behaviorFlags |= CreateFlags.SoftwareVertexProcessing;
                    }
                }

                // Make sure it moves to a valid setting if one not set
                if ((behaviorFlags & CreateFlags.HardwareVertexProcessing) == 0 &&
                    (behaviorFlags & CreateFlags.MixedVertexProcessing) == 0 &&
                    (behaviorFlags & CreateFlags.SoftwareVertexProcessing) == 0)
                {
                    if (deviceCombo.deviceInformation.Caps.DeviceCaps.SupportsHardwareTransformAndLight == true)
                        behaviorFlags |= CreateFlags.HardwareVertexProcessing;
                    else
                        behaviorFlags |= CreateFlags.SoftwareVertexProcessing;
                }
            }

            // Resolution
            DisplayMode resolution = new DisplayMode();
            if (matchOptions.Resolution == MatchType.PreserveInput)
            {
                resolution.Width = settings.presentParams.BackBufferWidth;
                resolution.Height = settings.presentParams.BackBufferHeight;
            }
            else
            {
                // When the request's size is not preserved, the preferred size is the request
                // itself for ClosestToInput with a non-zero size, otherwise 640 by 480 for
                // windowed or the desktop size for full screen. FindValidResolution then fits it
                // to the combo.
                DisplayMode preferedResolution = new DisplayMode();

                if (matchOptions.Resolution == MatchType.ClosestToInput
                    && settings.presentParams.BackBufferWidth != 0
                    && settings.presentParams.BackBufferHeight != 0)
                {
                    preferedResolution.Width = settings.presentParams.BackBufferWidth;
                    preferedResolution.Height = settings.presentParams.BackBufferHeight;
                }
                else if (deviceCombo.IsWindowed)
                {
                    preferedResolution.Width = 640;
                    preferedResolution.Height = 480;
                }
                else
                {
                    preferedResolution.Width = adapterDesktopDisplayMode.Width;
                    preferedResolution.Height = adapterDesktopDisplayMode.Height;
                }

                resolution = FindValidResolution(deviceCombo, preferedResolution);
            }

            // Back buffer count
            uint backBufferCount;
            // The back-buffer count defaults to 2. When closest to the request, it is clamped to 1
            // to 3, so a request of 5 becomes 3 and 0 becomes 1.
            if (matchOptions.BackBufferCount == MatchType.PreserveInput)
            {
                backBufferCount = (uint)settings.presentParams.BackBufferCount;
            }
            else if (matchOptions.BackBufferCount == MatchType.IgnoreInput)
            {
                backBufferCount = 2;
            }
            else
            {
                backBufferCount = (uint)settings.presentParams.BackBufferCount;

                if (backBufferCount > 3) backBufferCount = 3;
                if (backBufferCount < 1) backBufferCount = 1;
            }

            // Multisample data
            MultiSampleType multiSampleType;
            uint multiSampleQuality;
            // Multisampling is kept only with a Discard swap effect. For ClosestToInput, the type
            // nearest in integer value wins, and the quality is the smaller of its level count
            // minus one and the requested quality. For example, a request for FourSamples against
            // None, TwoSamples and EightSamples starts at None (distance 4) and takes TwoSamples
            // (distance 2); EightSamples, also at distance 4, does not beat it.
            if (settings.presentParams.SwapEffect != SwapEffect.Discard)
            {
                multiSampleType = MultiSampleType.None;
                multiSampleQuality = 0;
            }
            else if (matchOptions.MultiSample == MatchType.PreserveInput)
            {
                multiSampleType = settings.presentParams.MultiSample;
                multiSampleQuality = (uint)settings.presentParams.MultiSampleQuality;
            }
            else if (matchOptions.MultiSample == MatchType.IgnoreInput)
            {
                multiSampleType = MultiSampleType.None;
                multiSampleQuality = 0;
            }
            else if (matchOptions.MultiSample == MatchType.ClosestToInput)
            {
                multiSampleType = MultiSampleType.None;
                multiSampleQuality = 0;
                for (int i = 0; i < deviceCombo.multiSampleTypeList.Count; i++)
                {
                    MultiSampleType ddMST = (MultiSampleType)deviceCombo.multiSampleTypeList[i];
                    uint ddMSQ = (uint)(int)deviceCombo.multiSampleQualityList[i];
                    if( Math.Abs((int)ddMST - (int)settings.presentParams.MultiSample) < Math.Abs((int)multiSampleType - (int)settings.presentParams.MultiSample) )
                    {
                        multiSampleType = ddMST;
                        multiSampleQuality = (uint)Math.Min(ddMSQ - 1, (int)settings.presentParams.MultiSampleQuality);
                    }
                }
            }
            else // error condition
            {
                multiSampleType = MultiSampleType.None;
                multiSampleQuality = 0;
            }
             
            // Swap effect
            SwapEffect swapEffect;
            // The swap effect defaults to Discard, and a ClosestToInput request that is not
            // Discard, Flip or Copy falls back to Discard.
            if (matchOptions.SwapEffect == MatchType.PreserveInput)
            {
                swapEffect = settings.presentParams.SwapEffect;
            }
            else if (matchOptions.SwapEffect == MatchType.IgnoreInput)
            {
                swapEffect = SwapEffect.Discard;
            }
            else
            {
                // Swap effect has to be one of these 3
                swapEffect = settings.presentParams.SwapEffect;
                if (swapEffect != SwapEffect.Discard && swapEffect != SwapEffect.Flip && swapEffect != SwapEffect.Copy)
                    swapEffect = SwapEffect.Discard;
            }

            // Depth stencil
            int[] depthStencilRank = new int[deviceCombo.depthStencilFormatList.Count];

            // Each depth format gets a rank, lower being better. Its depth part is 0 or a 10000
            // penalty when preserving, the distance from four times the back buffer's colour
            // channel bits when ignoring, or the distance from the requested depth bits otherwise.
            // For example, when ignoring with 8 channel bits, the target is 32, so D32 scores 0,
            // D24S8 8 and D16 16.
            uint backBufferBitDepth = ManagedUtility.GetColorChannelBits(deviceCombo.BackBufferFormat);
            uint prefDepthStencilBits = ManagedUtility.GetDepthBits(settings.presentParams.AutoDepthStencilFormat);

            for (int i = 0; i < deviceCombo.depthStencilFormatList.Count; i++)
            {
                DepthFormat foundDepthStencilFormat = (DepthFormat)deviceCombo.depthStencilFormatList[i];
                uint depthBits = ManagedUtility.GetDepthBits(foundDepthStencilFormat);
                int rank = 0;

                if (matchOptions.DepthFormat == MatchType.PreserveInput)
                {
                    if (depthBits == prefDepthStencilBits)
                        rank = 0;
                    else
                        rank = 10000;
                }
                else if (matchOptions.DepthFormat == MatchType.IgnoreInput)
                {
                    rank = Math.Abs((int)depthBits - (int)(backBufferBitDepth * 4));
                }
                else
                {
                    rank = Math.Abs((int)depthBits - (int)prefDepthStencilBits);
                }

                depthStencilRank[i] = rank;
            }

            // The stencil part is added to the rank. It is a 10000 penalty on mismatch when
            // preserving, the format's stencil bits when ignoring (so formats with more stencil
            // rank worse), or the distance from the requested stencil bits otherwise. Continuing
            // the example, D24S8 rises from 8 to 16 and D32 stays at 0.
            uint prefStencilBits = ManagedUtility.GetStencilBits(settings.presentParams.AutoDepthStencilFormat);

            for (int i = 0; i < deviceCombo.depthStencilFormatList.Count; i++)
            {
                DepthFormat foundDepthStencilFormat = (DepthFormat)deviceCombo.depthStencilFormatList[i];
                int rank = depthStencilRank[i];
                uint stencilBits = ManagedUtility.GetStencilBits(foundDepthStencilFormat);

                if (matchOptions.StencilFormat == MatchType.PreserveInput)
                {
                    if (stencilBits == prefStencilBits)
                        rank = rank; // no change
                    else
                        rank += 10000; // some fixed penalty
                }
                else if (matchOptions.StencilFormat == MatchType.IgnoreInput)
                {
                    rank += (int)stencilBits;
                }
                else
                {
                    rank += Math.Abs((int)stencilBits - (int)prefStencilBits);
                }

                depthStencilRank[i] = rank;
            }

            // Find the best depth stencil format
            int bestDepthStencilFormatIndex = -1;
            // The lowest rank wins, and the start value of 100000 means a rank at or above it is
            // never chosen. With no depth formats the index stays -1 and the automatic depth
            // buffer is turned off.
            int bestDepthStencilFormatRank = 100000;
            for (int i = 0; i < depthStencilRank.Length; i++)
            {
                if (depthStencilRank[i] < bestDepthStencilFormatRank)
                {
                    bestDepthStencilFormatRank = depthStencilRank[i];
                    bestDepthStencilFormatIndex = i;
                }
            }

            DepthFormat depthStencilFormat;
            bool enableAutoDepthStencil;
            if (bestDepthStencilFormatIndex >= 0)
            {
                depthStencilFormat = (DepthFormat)deviceCombo.depthStencilFormatList[bestDepthStencilFormatIndex];
                enableAutoDepthStencil = true;
            }
            else
            {
                depthStencilFormat = DepthFormat.Unknown;
                enableAutoDepthStencil = false;
            }

            // Present flags
            PresentFlag presentFlags;
            // When a depth buffer is used, DiscardDepthStencil is set by default, or added to the
            // requested flags for ClosestToInput.
            if (matchOptions.PresentFlags == MatchType.PreserveInput)
            {
                presentFlags = settings.presentParams.PresentFlag;
            }
            else if (matchOptions.PresentFlags == MatchType.IgnoreInput)
            {
                presentFlags = 0;
                if (enableAutoDepthStencil == true)
                    presentFlags = PresentFlag.DiscardDepthStencil;
            }
            else
            {
                presentFlags = settings.presentParams.PresentFlag;
                if (enableAutoDepthStencil == true)
                    presentFlags |= PresentFlag.DiscardDepthStencil;                
            }

            // Refresh rate
            if (deviceCombo.IsWindowed)
            {
                resolution.RefreshRate = 0;
            }
            else if (matchOptions.RefreshRate == MatchType.PreserveInput)
            {
                resolution.RefreshRate = settings.presentParams.FullScreenRefreshRateInHz;
            }
            else
            {
                // For a full-screen combo, the rate nearest the preferred one is chosen from the
                // adapter's modes with the same format and size, and the search stops on an exact
                // match. For example, preferring 75 Hz with modes at 60, 72 and 85 Hz gives
                // distances 15, 3 and 10, so 72 Hz wins. A preferred rate of 0 leaves the rate at
                // 0.
                uint preferredRefreshRate;

                if (matchOptions.RefreshRate == MatchType.ClosestToInput)
                {
                    preferredRefreshRate = (uint)settings.presentParams.FullScreenRefreshRateInHz;
                }
                else
                {
                    preferredRefreshRate = (uint)adapterDesktopDisplayMode.RefreshRate;
                }

                resolution.RefreshRate = 0;

                if (preferredRefreshRate != 0)
                {
                    int bestRefreshRate = 100000;
                    for (int refreshLoop = 0; refreshLoop < deviceCombo.adapterInformation.displayModeList.Count; refreshLoop++)
                    {
                        DisplayMode refreshDisplayMode = (DisplayMode)deviceCombo.adapterInformation.displayModeList[refreshLoop];
                        if (refreshDisplayMode.Format != deviceCombo.AdapterFormat)
                            continue;
                        if (refreshDisplayMode.Height != resolution.Height ||
                            refreshDisplayMode.Width != resolution.Width)
                            continue;

                        int thisRefreshRate = Math.Abs(refreshDisplayMode.RefreshRate - (int)preferredRefreshRate);
                        if (thisRefreshRate < bestRefreshRate)
                        {
                            // closer match: use it instead
                            resolution.RefreshRate = refreshDisplayMode.RefreshRate;
                            bestRefreshRate = thisRefreshRate;

                            // on a perfect match, stop searching
                            if (bestRefreshRate == 0)
                                break;
                        }
                    }
                }
            }

            // present interval                        
            PresentInterval presentInterval;
            // The present interval is Immediate for windowed and Default for full screen, unless
            // the requested interval is preserved or, for ClosestToInput, listed by the combo.
            if (matchOptions.PresentInterval == MatchType.PreserveInput)
            {
                presentInterval = settings.presentParams.PresentationInterval;
            }
            else if (matchOptions.PresentInterval == MatchType.IgnoreInput)
            {
                if (deviceCombo.IsWindowed)
                    presentInterval = PresentInterval.Immediate;
                else
                    presentInterval = PresentInterval.Default;
            }
            else
            {
                if (deviceCombo.presentIntervalList.Contains(settings.presentParams.PresentationInterval))
                {
                    presentInterval = settings.presentParams.PresentationInterval;
                }
                else if(deviceCombo.IsWindowed)                
                {
                    presentInterval = PresentInterval.Immediate;
                }
                else
                {
                    presentInterval = PresentInterval.Default;
                }
            }

            // The adapter, device type, adapter format and back-buffer format always come from the
            // combo, whatever the match options say.
            validSettings.AdapterOrdinal = deviceCombo.AdapterOrdinal;
            validSettings.DeviceType = deviceCombo.DeviceType;
            validSettings.AdapterFormat = deviceCombo.AdapterFormat;
            validSettings.BehaviorFlags = behaviorFlags;
            validSettings.presentParams = new PresentParameters();
            validSettings.presentParams.BackBufferWidth = resolution.Width;
            validSettings.presentParams.BackBufferHeight = resolution.Height;
            validSettings.presentParams.BackBufferFormat = deviceCombo.BackBufferFormat;
            validSettings.presentParams.BackBufferCount = (int)backBufferCount;
            validSettings.presentParams.MultiSample = multiSampleType;
            validSettings.presentParams.MultiSampleQuality = (int)multiSampleQuality;
            validSettings.presentParams.SwapEffect = swapEffect;
            validSettings.presentParams.DeviceWindow = null;
            validSettings.presentParams.Windowed = deviceCombo.IsWindowed;
            validSettings.presentParams.EnableAutoDepthStencil = enableAutoDepthStencil;
            validSettings.presentParams.AutoDepthStencilFormat = depthStencilFormat;
            validSettings.presentParams.PresentFlag = presentFlags;
            validSettings.presentParams.FullScreenRefreshRateInHz = resolution.RefreshRate;
            validSettings.presentParams.PresentationInterval = presentInterval;
            validSettings.presentParams.ForceNoMultiThreadedFlag = true;
            
            return validSettings;
        }

        /// <summary>
        /// Returns a size for the combo near the requested one. In windowed mode the request is
        /// only shrunk to fit the working area of the screen whose device name matches the
        /// adapter's. In full screen, the adapter mode of the combo's format with the smallest
        /// summed width and height difference wins, stopping on an exact match. For example, asking
        /// for 1000 x 700 against 1024 x 768 (24 + 68 = 92) and 800 x 600 (200 + 100 = 300) gives
        /// 1024 x 768.
        /// </summary>
        private DisplayMode FindValidResolution(EnumDeviceSettingsCombo deviceCombo, DisplayMode displayMode)
        {
            DisplayMode resolution = displayMode;
            if (deviceCombo.IsWindowed == true)
            {
                EnumAdapterInformation enumAdapterInfo = Enumeration.GetAdapterInformation(deviceCombo.AdapterOrdinal);

                // find the corresponding screen
                Screen screen = null;
                // Device names are compared in lower case. The screen's name is cut at its first
                // NUL character when that character follows other text.
                string desktopDeviceName = enumAdapterInfo.AdapterInformation.DeviceName.ToLower();
                foreach (Screen s in Screen.AllScreens)
                {
                    string deviceName = s.DeviceName.ToLower();
                    if (deviceName.IndexOf("\0") > 0)
                        deviceName = deviceName.Substring(0, deviceName.IndexOf("\0"));

                    if (deviceName == desktopDeviceName)
                    {
                        screen = s;
                        break;
                    }
                }

                if (resolution.Width > screen.WorkingArea.Width)
                    resolution.Width = screen.WorkingArea.Width;
                if (resolution.Height > screen.WorkingArea.Height)
                    resolution.Height = screen.WorkingArea.Height;
            }
            else
            {
                int bestResolution = 100000;

                // find the dispmode that matches the most, use it                
                for (int resLoop = 0; resLoop < deviceCombo.adapterInformation.displayModeList.Count; resLoop++)
                {
                    DisplayMode displayResolution = (DisplayMode)deviceCombo.adapterInformation.displayModeList[resLoop];
                    if (displayResolution.Format != deviceCombo.AdapterFormat)
                        continue;

                    int thisResolution = Math.Abs(displayResolution.Width - displayMode.Width) + Math.Abs(displayResolution.Height - displayMode.Height);
                    if (thisResolution < bestResolution)
                    {
                        // closer match: use it instead
                        resolution = displayResolution;
                        bestResolution = thisResolution;

                        // on a perfect match, stop searching
                        if (bestResolution == 0)
                            break;
                    }
                }

                // could not find a display mode close enough
                if (resolution.Width == 0)
                    throw new NoCompatibleDevicesException();
            }

            return resolution;
        }

        /// <summary>
        /// Scores how well a combo fits the target; higher is better. Each weight exceeds the sum
        /// of all smaller ones: a matching adapter adds 1000, device type 100 and windowed flag 10,
        /// while the remaining checks together add at most 8.4. So an adapter match always outranks
        /// any mix of lesser matches.
        /// </summary>
        private float RankDeviceCombo(EnumDeviceSettingsCombo deviceCombo, DeviceSettings settings, DisplayMode adapterMode)
        {
            float ranking = 0.0f;

            // Adapter ordinal and device type
            if (deviceCombo.AdapterOrdinal == settings.AdapterOrdinal)
                ranking += 1000.0f;
            if (deviceCombo.DeviceType == settings.DeviceType)
                ranking += 100.0f;
            if (deviceCombo.DeviceType == DeviceType.Hardware)
                ranking += 0.1f; // slightly prefer HAL

            // Windowed
            if (deviceCombo.IsWindowed == settings.presentParams.Windowed)
                ranking += 10.0f;

            // Adapter format
            if (deviceCombo.AdapterFormat == settings.AdapterFormat)
            {
                ranking += 1;
            }
            else
            {
                // A mismatched format still scores by closeness of colour channel bits: 0.9 minus
                // 0.2 per bit of difference, never below 0. For example, a 3-bit difference scores
                // 0.3, and 5 or more scores 0.
                int bitDepthDelta = Math.Abs((int)(ManagedUtility.GetColorChannelBits(deviceCombo.AdapterFormat) - ManagedUtility.GetColorChannelBits(settings.AdapterFormat)));
                float scale = Math.Max(0.9f - bitDepthDelta * 0.2f, 0.0f);
                ranking += scale * 1.0f;
            }

            if (deviceCombo.IsWindowed == false)
            {
                bool adapterFormatIsOK;

                // For full screen, a small bonus is added when the combo's adapter format equals
                // the desktop's, or is X8R8G8B8 when the desktop has fewer than 8 colour channel
                // bits.
                if (ManagedUtility.GetColorChannelBits(adapterMode.Format) >= 8)
                    adapterFormatIsOK = (deviceCombo.AdapterFormat == adapterMode.Format);
                else
                    adapterFormatIsOK = (deviceCombo.AdapterFormat == Format.X8R8G8B8);

                if (adapterFormatIsOK)
                    ranking += 0.1f; // Slightly prefer when it matches the desktop
            }

            // Vertex processing
            if ((settings.BehaviorFlags & CreateFlags.HardwareVertexProcessing) != 0 ||
                (settings.BehaviorFlags & CreateFlags.MixedVertexProcessing) != 0)
            {
                DeviceCaps deviceCaps = deviceCombo.deviceInformation.Caps.DeviceCaps;
                if (deviceCaps.SupportsHardwareTransformAndLight)
                    ranking += 1.0f;
            }

            // Prefer HAL over REF
            if (deviceCombo.deviceInformation.Caps.DeviceCaps.SupportsHardwareTransformAndLight)
                ranking += 0.1f;

            // Resolution
            bool resolutionFound = false;
            // Resolution, multisample, depth, refresh rate and present interval each add 1 when
            // the combo or its adapter lists the target value. For multisampling, the listed level
            // count must be at least the requested quality.
            for (int iResolutionLoop = 0; iResolutionLoop < deviceCombo.adapterInformation.displayModeList.Count; iResolutionLoop++)
            {
                DisplayMode res = (DisplayMode)deviceCombo.adapterInformation.displayModeList[iResolutionLoop];
                if (res.Format != deviceCombo.AdapterFormat)
                    continue;
                if (res.Width == settings.presentParams.BackBufferWidth &&
                    res.Height == settings.presentParams.BackBufferHeight)
                {
                    resolutionFound = true;
                }
            }

            if (resolutionFound)
                ranking += 1.0f;

            // Back buffer format
            if (deviceCombo.BackBufferFormat == settings.presentParams.BackBufferFormat)
            {
                ranking += 1.0f;
            }
            else
            {
                int bitDepthDelta = Math.Abs((int)(ManagedUtility.GetColorChannelBits(deviceCombo.BackBufferFormat) - ManagedUtility.GetColorChannelBits(settings.presentParams.BackBufferFormat)));
                float scale = Math.Max(0.9f - bitDepthDelta * 0.2f, 0.0f);
                ranking += scale * 1.0f;
            }

            bool backBufferIsOK = (deviceCombo.BackBufferFormat == deviceCombo.AdapterFormat);

            if (backBufferIsOK)
                ranking += 0.1f;

            // Multisample
            bool typeFound = false;
            for (int multiSampleTypeLoop = 0; multiSampleTypeLoop < deviceCombo.multiSampleTypeList.Count; multiSampleTypeLoop++)
            {
                MultiSampleType type = (MultiSampleType)deviceCombo.multiSampleTypeList[multiSampleTypeLoop];
                uint quality = (uint)(int)deviceCombo.multiSampleQualityList[multiSampleTypeLoop];
                if (type == settings.presentParams.MultiSample &&
                    quality >= settings.presentParams.MultiSampleQuality)
                {
                    typeFound = true;
                }
            }

            if (typeFound)
                ranking += 1.0f;

            // Depth stencil
            bool depthStencilFound = deviceCombo.depthStencilFormatList.Contains(settings.presentParams.AutoDepthStencilFormat);

            if (depthStencilFound)
                ranking += 1.0f;

            // Refresh rate
            bool refreshRateFound = false;
            for (int j = 0; j < deviceCombo.adapterInformation.displayModeList.Count; j++)
            {
                DisplayMode mode = (DisplayMode)deviceCombo.adapterInformation.displayModeList[j];
                if (mode.Format != deviceCombo.AdapterFormat)
                    continue;

                if (mode.RefreshRate == settings.presentParams.FullScreenRefreshRateInHz)
                    refreshRateFound = true;
            }

            if (refreshRateFound)
                ranking += 1.0f;

            // Present interval
            if (deviceCombo.presentIntervalList.Contains(settings.presentParams.PresentationInterval))
                ranking += 1.0f;

            return ranking;
        }

        /// <summary>
        /// Returns false at the first PreserveInput option the combo cannot meet, and true when all
        /// are met or none are requested. For the starting request only the adapter ordinal and
        /// windowed flag are preserved, so every adapter-0 full-screen combo passes.
        /// </summary>
        private bool DoesDeviceComboMatchPreserveOptions(EnumDeviceSettingsCombo deviceCombo, DeviceSettings settings, MatchOptions match)
        {
            // Check if exact matches are requested and that they match
            if (match.AdapterOrdinal == MatchType.PreserveInput && deviceCombo.AdapterOrdinal != settings.AdapterOrdinal)
                return false;
            if (match.DeviceType == MatchType.PreserveInput && deviceCombo.DeviceType != settings.DeviceType)
                return false;
            if (match.Windowed == MatchType.PreserveInput && deviceCombo.IsWindowed != settings.presentParams.Windowed)
                return false;
            if (match.AdapterFormat == MatchType.PreserveInput && deviceCombo.AdapterFormat != settings.AdapterFormat)
                return false;
            // Preserved hardware vertex processing rules out devices without hardware transform
            // and lighting.
            if (match.VertexProcessing == MatchType.PreserveInput && (settings.BehaviorFlags & CreateFlags.HardwareVertexProcessing) != 0)
            {
                if (deviceCombo.deviceInformation.Caps.DeviceCaps.SupportsHardwareTransformAndLight == false)
                    return false;
            }
            if (match.Resolution == MatchType.PreserveInput)
            {
                bool resolutionFound = false;
                for (int i = 0; i < deviceCombo.adapterInformation.displayModeList.Count; i++)
                {
                    DisplayMode res = (DisplayMode)deviceCombo.adapterInformation.displayModeList[i];
                    if (res.Format != deviceCombo.AdapterFormat)
                        continue;
                    if (res.Width == settings.presentParams.BackBufferWidth &&
                        res.Height == settings.presentParams.BackBufferHeight)
                    {
                        resolutionFound = true;
                        break;
                    }
                }

                if (resolutionFound == false)
                    return false;
            }
            if (match.BackBufferFormat == MatchType.PreserveInput && deviceCombo.BackBufferFormat != settings.presentParams.BackBufferFormat)
                return false;
            if (match.MultiSample == MatchType.PreserveInput)
            {
                bool typeFound = false;
                for (int i = 0; i < deviceCombo.multiSampleTypeList.Count; i++)
                {
                    MultiSampleType type = (MultiSampleType)deviceCombo.multiSampleTypeList[i];
                    uint quality = (uint)(int)deviceCombo.multiSampleQualityList[i];
                    if (type == settings.presentParams.MultiSample &&
                        quality >= settings.presentParams.MultiSampleQuality)
                    {
                        typeFound = true;
                        break;
                    }
                }
                if (typeFound == false)
                    return false;
            }
            // The depth and stencil checks apply only when a depth format was requested. With both
            // preserved the exact format must be listed, and each preserved part then also needs a
            // listed format with the same number of bits.
            if (match.DepthFormat == MatchType.PreserveInput &&
                match.StencilFormat == MatchType.PreserveInput &&
                settings.presentParams.AutoDepthStencilFormat != DepthFormat.Unknown)
            {
                if (deviceCombo.depthStencilFormatList.Contains(settings.presentParams.AutoDepthStencilFormat) == false)
                    return false;
            }
            if (match.DepthFormat == MatchType.PreserveInput && settings.presentParams.AutoDepthStencilFormat != DepthFormat.Unknown)
            {
                bool foundDepthStencilFormat = false;
                uint depthBits = ManagedUtility.GetDepthBits(settings.presentParams.AutoDepthStencilFormat);
                for (int i = 0; i < deviceCombo.depthStencilFormatList.Count; i++)
                {
                    DepthFormat dsfmt = (DepthFormat)deviceCombo.depthStencilFormatList[i];
                    uint dwDepthBits = ManagedUtility.GetDepthBits(dsfmt);
                    if (dwDepthBits - depthBits == 0)
                    {
                        foundDepthStencilFormat = true;
                    }
                }
                if (foundDepthStencilFormat == false)
                    return false;
            }
            if (match.StencilFormat == MatchType.PreserveInput && settings.presentParams.AutoDepthStencilFormat != DepthFormat.Unknown)
            {
                bool foundDepthStencilFormat = false;
                uint stencilBits = ManagedUtility.GetStencilBits(settings.presentParams.AutoDepthStencilFormat);
                for (int i = 0; i < deviceCombo.depthStencilFormatList.Count; i++)
                {
                    DepthFormat dsfmt = (DepthFormat)deviceCombo.depthStencilFormatList[i];
                    uint dwStencilBits = ManagedUtility.GetStencilBits(dsfmt);
                    if (dwStencilBits - stencilBits == 0)
                    {
                        foundDepthStencilFormat = true;
                    }
                }
                if (foundDepthStencilFormat == false)
                    return false;
            }
            if (match.RefreshRate == MatchType.PreserveInput)
            {
                bool refreshRateFound = false;
                for (int i = 0; i < deviceCombo.adapterInformation.displayModeList.Count; i++)
                {
                    DisplayMode mode = (DisplayMode)deviceCombo.adapterInformation.displayModeList[i];
                    if (mode.Format != deviceCombo.AdapterFormat)
                        continue;
                    if (mode.RefreshRate == settings.presentParams.FullScreenRefreshRateInHz)
                    {
                        refreshRateFound = true;
                        break;
                    }
                }
                if (refreshRateFound == false)
                    return false;
            }
            if (match.PresentInterval == MatchType.PreserveInput)
            {
                if (deviceCombo.presentIntervalList.Contains(settings.presentParams.PresentationInterval) == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the ideal target that RankDeviceCombo measures combos against. PreserveInput and
        /// ClosestToInput values are copied from the request, and IgnoreInput values get defaults.
        /// For the starting request this gives adapter 0, Hardware, full screen, the desktop format
        /// (or X8R8G8B8 below 8 channel bits), 640 by 480, a back buffer in the adapter format, two
        /// back buffers, D32 or D16 depth and refresh rate 0.
        /// </summary>
        private DeviceSettings BuildOptimalDeviceSettings(DeviceSettings settings, MatchOptions match)
        {
            DeviceSettings optimalSettings = new DeviceSettings();
            optimalSettings.presentParams = new PresentParameters();
            // Retain the Adapter, DeviceType, and CreateFlags settings exactly as the app set them
            // Require default adapter, HAL
            if (match.AdapterOrdinal == MatchType.IgnoreInput)
                optimalSettings.AdapterOrdinal = 0;
            else
                optimalSettings.AdapterOrdinal = settings.AdapterOrdinal;

            if (match.DeviceType == MatchType.IgnoreInput)
                optimalSettings.DeviceType = DeviceType.Hardware;
            else
                optimalSettings.DeviceType = settings.DeviceType;

            if (match.Windowed == MatchType.IgnoreInput)
                optimalSettings.presentParams.Windowed = true; // default to windowed
            else
                optimalSettings.presentParams.Windowed = settings.presentParams.Windowed;

            // Now set optimal defaults for these settings:

            // Adapter format
            if (match.AdapterFormat == MatchType.IgnoreInput)
            {
                // Full screen with a desktop below 8 colour channel bits is steered to X8R8G8B8;
                // windowed mode always takes the desktop format.
                DisplayMode adapterDesktopDisplayMode = Manager.Adapters[(int)optimalSettings.AdapterOrdinal].CurrentDisplayMode;
                if (optimalSettings.presentParams.Windowed || ManagedUtility.GetColorChannelBits(adapterDesktopDisplayMode.Format) >= 8)
                    optimalSettings.AdapterFormat = adapterDesktopDisplayMode.Format;
                else
                    optimalSettings.AdapterFormat = Format.X8R8G8B8;
            }
            else
                optimalSettings.AdapterFormat = settings.AdapterFormat;            

            // Vertex processing.
            if (match.VertexProcessing == MatchType.IgnoreInput)
            {
                optimalSettings.BehaviorFlags = CreateFlags.HardwareVertexProcessing;
            }
            else
            {
                optimalSettings.BehaviorFlags = settings.BehaviorFlags;
            }

            // Resolution
            if (match.Resolution == MatchType.IgnoreInput)
            {
                if (optimalSettings.presentParams.Windowed)
                {
                    optimalSettings.presentParams.BackBufferWidth = 640;
                    optimalSettings.presentParams.BackBufferHeight = 480;
                }
                else
                {
                    DisplayMode adapterDesktopDisplayMode = Manager.Adapters[(int)optimalSettings.AdapterOrdinal].CurrentDisplayMode;
                    optimalSettings.presentParams.BackBufferWidth = adapterDesktopDisplayMode.Width;
                    optimalSettings.presentParams.BackBufferHeight = adapterDesktopDisplayMode.Height;
                }
            }
            else
            {
                optimalSettings.presentParams.BackBufferWidth = settings.presentParams.BackBufferWidth;
                optimalSettings.presentParams.BackBufferHeight = settings.presentParams.BackBufferHeight;
            }

            // Back buffer format
            if (match.BackBufferFormat == MatchType.IgnoreInput)
            {
                optimalSettings.presentParams.BackBufferFormat = optimalSettings.AdapterFormat;
            }
            else
                optimalSettings.presentParams.BackBufferFormat = settings.presentParams.BackBufferFormat;

            // Back buffer count
            if (match.BackBufferCount == MatchType.IgnoreInput)
            {
                optimalSettings.presentParams.BackBufferCount = 2;
            }
            else
                optimalSettings.presentParams.BackBufferCount = settings.presentParams.BackBufferCount;

            if (match.MultiSample == MatchType.IgnoreInput)
            {
                optimalSettings.presentParams.MultiSampleQuality = 0; // no multisampling
            }
            else
                optimalSettings.presentParams.MultiSampleQuality = settings.presentParams.MultiSampleQuality;

            // Swap effect
            if (match.SwapEffect == MatchType.IgnoreInput)
            {
                optimalSettings.presentParams.SwapEffect = SwapEffect.Discard;
            }
            else
                optimalSettings.presentParams.SwapEffect = settings.presentParams.SwapEffect;

            // Depth stencil
            if (match.DepthFormat == MatchType.IgnoreInput && match.StencilFormat == MatchType.IgnoreInput)
            {
                uint colorChannelBits = ManagedUtility.GetColorChannelBits(optimalSettings.presentParams.BackBufferFormat);
                if (colorChannelBits >= 8)
                    optimalSettings.presentParams.AutoDepthStencilFormat = DepthFormat.D32;
                else
                    optimalSettings.presentParams.AutoDepthStencilFormat = DepthFormat.D16;
            }
            else
                optimalSettings.presentParams.AutoDepthStencilFormat = settings.presentParams.AutoDepthStencilFormat;

            // Present flags
            if (match.PresentFlags == MatchType.IgnoreInput)
            {
                optimalSettings.presentParams.PresentFlag = PresentFlag.DiscardDepthStencil;
            }
            else
                optimalSettings.presentParams.PresentFlag = settings.presentParams.PresentFlag;

            // Refresh rate
            if (match.RefreshRate == MatchType.IgnoreInput)
            {
                optimalSettings.presentParams.FullScreenRefreshRateInHz = 0;
            }
            else
                optimalSettings.presentParams.FullScreenRefreshRateInHz = settings.presentParams.FullScreenRefreshRateInHz;

            // Present interval
            if (match.PresentInterval == MatchType.IgnoreInput)
            {
                if (optimalSettings.presentParams.Windowed)
                    optimalSettings.presentParams.PresentationInterval = PresentInterval.Immediate;
                else
                    optimalSettings.presentParams.PresentationInterval = PresentInterval.Default; // For full screen
            }
            else
                optimalSettings.presentParams.PresentationInterval = settings.presentParams.PresentationInterval;

            return optimalSettings;
        }
        #endregion
    }
}
