/*
 * Combines a left-hand label, a TrackBar, a description label and a shared tooltip into one
 * control. Each track position is an index into DescriptionLabels, and the text at that index is
 * copied into the description label whenever the user scrolls or Value is set. The user's scroll
 * is forwarded as TrackBarScroll. Until DescriptionLabels is assigned, the bar keeps its designer
 * range with a Maximum of 3.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ObsaRo.LabelledControls
{
	public class LabelledTrackBar : UserControl
	{
		#region DesignerField
		private System.ComponentModel.IContainer components;
		private TrackBar m_trackBar;
		private System.Windows.Forms.Label m_descriptionLabel;
		private System.Windows.Forms.Label m_label;
		private ToolTip m_toolTip;
		#endregion

		#region Fields
		string[] m_descriptionLabels = null;
		string m_toolTipText = null;
		#endregion

		#region Protected
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// The tooltip is created with the components container, so disposing the control through
		/// Dispose also disposes the tooltip.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelledTrackBar));
			this.m_trackBar = new TrackBar();
			this.m_descriptionLabel = new System.Windows.Forms.Label();
			this.m_label = new System.Windows.Forms.Label();
			this.m_toolTip = new System.Windows.Forms.ToolTip( components );
			((System.ComponentModel.ISupportInitialize)(this.m_trackBar)).BeginInit();
			this.SuspendLayout();
			// 
			// m_trackBar
			// 
			resources.ApplyResources(this.m_trackBar, "m_trackBar");
			this.m_trackBar.LargeChange = 1;
			this.m_trackBar.Maximum = 3;
			this.m_trackBar.Name = "m_trackBar";
			this.m_trackBar.Scroll += new EventHandler(TrackBar_Scroll);
			// 
			// m_descriptionLabel
			// 
			resources.ApplyResources(this.m_descriptionLabel, "m_descriptionLabel");
			this.m_descriptionLabel.Name = "m_descriptionLabel";
			// 
			// m_label
			// 
			resources.ApplyResources(this.m_label, "m_label");
			this.m_label.Name = "m_label";
			// 
			// LabelledTrackBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.m_trackBar);
			this.Controls.Add(this.m_descriptionLabel);
			this.Controls.Add(this.m_label);
			this.Name = "LabelledTrackBar";
			((System.ComponentModel.ISupportInitialize)(this.m_trackBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Constructors
		public LabelledTrackBar()
		{
			InitializeComponent();
		}
		#endregion

		#region Public
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("LabelledTrackBar")]
		[System.ComponentModel.Description("Left hand label text")]
		[System.ComponentModel.Localizable(true)]
		public string Label
		{
			get
			{
				return m_label.Text;
			}
			set
			{
				m_label.Text = value;
			}
		}

		[System.ComponentModel.Description("Tool tip for the control")]
		[System.ComponentModel.Category("LabelledTrackBar")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Localizable(true)]
		public string ToolTip
		{
			get
			{
				return m_toolTipText;
			}
			set
			{
				m_toolTipText = value;
				// The same text is attached to all three child controls, so hovering anywhere on
				// the control shows it.
				m_toolTip.SetToolTip( m_label, ToolTip );
				m_toolTip.SetToolTip( m_descriptionLabel, ToolTip );
				m_toolTip.SetToolTip( m_trackBar, ToolTip );
			}
		}

		[System.ComponentModel.Description("Width of the left hand label")]
		[System.ComponentModel.Category("LabelledTrackBar")]
		[System.ComponentModel.Browsable(true)]
		public int LabelWidth
		{
			get
			{
				return m_label.Width;
			}
			set
			{
				m_label.Width = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public string[] DescriptionLabels
		{
			get
			{
				return m_descriptionLabels;
			}
			set
			{
				// The bar's range is fitted to the array: four labels give positions 0 to 3,
				// stepping by 1. The description text is not refreshed here; it changes at the
				// next scroll or Value set.
				m_descriptionLabels = value;

				if ( m_descriptionLabels != null )
				{
					m_trackBar.Minimum = 0;
					m_trackBar.Maximum = m_descriptionLabels.Length-1;
					m_trackBar.SmallChange = 1;
					m_trackBar.LargeChange = 1;
				}
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("LabelledTrackBar")]
		[System.ComponentModel.Description("Value shown in the TrackBar")]
		public int Value
		{
			get
			{
				return m_trackBar.Value;
			}
			set
			{
				// The TrackBar throws ArgumentOutOfRangeException for a value outside Minimum to
				// Maximum, and setting Value in code does not raise TrackBarScroll.
				if ( m_trackBar.Value != value )
				{
					m_trackBar.Value = value;
				}

				// Runs even when the value is unchanged, so assigning the current value refreshes
				// the text after new DescriptionLabels are set.
				UpdateDescriptionText();
			}
		}

		public event EventHandler TrackBarScroll;
		#endregion

		#region EventHandler
		void TrackBar_Scroll(object sender, EventArgs e)
		{
			UpdateDescriptionText();

			if ( TrackBarScroll != null )
			{
				TrackBarScroll( this, e );
			}
		}
		#endregion

		#region Private
		void UpdateDescriptionText()
		{
			// When the position has no matching entry, the description label keeps its previous
			// text.
			if ( m_descriptionLabels != null
				 && m_descriptionLabels.Length > m_trackBar.Value
				 && m_trackBar.Value >= 0 )
			{
				m_descriptionLabel.Text = m_descriptionLabels[ m_trackBar.Value ];
			}
		}
		#endregion
	}
}
