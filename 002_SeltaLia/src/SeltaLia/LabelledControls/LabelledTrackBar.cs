/*
 * Standalone user control showing a left-hand label, a track bar and a description label that
 * names the current track bar position. DescriptionLabels sets the bar's range to one step per
 * entry. Both the Value setter and user scrolling refresh the description text from that array,
 * and scrolling is then passed on through TrackBarScroll. The tool tip text is applied to all
 * three child controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SeltaLia.LabelledControls
{
	public class LabelledTrackBar : UserControl
	{
		public LabelledTrackBar()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}



		IContainer components;
		System.Windows.Forms.TrackBar m_trackBar;
		System.Windows.Forms.Label m_descriptionLabel;

		Label m_label;
		ToolTip m_toolTip;

		/// <summary>
		/// Entry i is the description shown at track bar position i.
		/// </summary>
		string[] m_descriptionLabels;
		string m_toolTipText;

		/// <summary>
		/// Private backing delegate for the public TrackBarScroll event accessors.
		/// </summary>
		event EventHandler trackBarScroll;

		void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LabelledTrackBar));
			m_trackBar = new System.Windows.Forms.TrackBar();
			m_descriptionLabel = new System.Windows.Forms.Label();
			m_label = new System.Windows.Forms.Label();
			m_toolTip = new System.Windows.Forms.ToolTip(components);
			((System.ComponentModel.ISupportInitialize)(m_trackBar)).BeginInit();
			this.SuspendLayout();
			// 
			// m_trackBar
			// 
			resources.ApplyResources(m_trackBar, "m_trackBar");
			m_trackBar.LargeChange = 1;
			m_trackBar.Maximum = 3;
			m_trackBar.Name = "m_trackBar";
			m_trackBar.Scroll += new System.EventHandler(this.TrackBar_Scroll);
			// 
			// m_descriptionLabel
			// 
			resources.ApplyResources(m_descriptionLabel, "m_descriptionLabel");
			m_descriptionLabel.Name = "m_descriptionLabel";
			// 
			// m_label
			// 
			resources.ApplyResources(m_label, "m_label");
			m_label.Name = "m_label";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(m_trackBar);
			this.Controls.Add(m_descriptionLabel);
			this.Controls.Add(m_label);
			this.Name = "LabelledTrackBar";
			((System.ComponentModel.ISupportInitialize)(m_trackBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		[Localizable(true)]
		[Category("LabelledTrackBar")]
		[Browsable(true)]
		[Description("Left hand label text")]
		public string Label
		{
			get { return m_label.Text; }
			set
			{
				m_label.Text = value;
			}
		}

		[Localizable(true)]
		[Category("LabelledTrackBar")]
		[Browsable(true)]
		[Description("Tool tip for the control")]
		public string ToolTip
		{
			get
			{
				return m_toolTipText;
			}
			set
			{
				m_toolTipText = value;
				m_toolTip.SetToolTip( m_label, ToolTip );
				m_toolTip.SetToolTip( m_descriptionLabel, ToolTip );
				m_toolTip.SetToolTip( m_trackBar, ToolTip );
			}
		}

		[Category("LabelledTrackBar")]
		[Browsable(true)]
		[Description("Width of the left hand label")]
		public int LabelWidth
		{
			get { return m_label.Width; }
			set
			{
				m_label.Width = value;
			}
		}

		[Browsable(false)]
		public string[] DescriptionLabels
		{
			get
			{
				return m_descriptionLabels;
			}
			set
			{
				// Setting the labels does not refresh the description text; assign Value
				// afterwards to show the entry for the current position.
				m_descriptionLabels = value;
				if ( m_descriptionLabels != null )
				{
					m_trackBar.Minimum = 0;
					// Four labels give a range of 0 to 3, which matches the initial Maximum set in
					// InitializeComponent.
					m_trackBar.Maximum = m_descriptionLabels.Length - 1;
					m_trackBar.SmallChange = 1;
					m_trackBar.LargeChange = 1;
				}
			}
		}

		[Category("LabelledTrackBar")]
		[Browsable(true)]
		[Description("Value shown in the TrackBar" )]
		public int Value
		{
			get
			{
				return m_trackBar.Value;
			}
			set
			{
				if ( m_trackBar.Value != value )
				{
					m_trackBar.Value = value;
				}
				// The text is refreshed even when the value is unchanged, because a programmatic
				// Value change does not raise Scroll and so would not update it otherwise.
				UpdateDescriptionText();
			}
		}

		/// <summary>
		/// The track bar raises Scroll for user moves by mouse or keyboard, not for Value
		/// assignments.
		/// </summary>
		private void TrackBar_Scroll(object sender, EventArgs e)
		{
			UpdateDescriptionText();
			if ( trackBarScroll != null )
			{
				trackBarScroll( this, e );
			}
		}

		public event EventHandler TrackBarScroll
		{
			add { trackBarScroll += value; }

			remove { trackBarScroll -= value; }
		}

		void UpdateDescriptionText()
		{
			// Leaves the previous text in place when there are no labels or the position has no
			// matching entry, for example position 3 with only three labels.
			if ( m_descriptionLabels != null &&
				 m_descriptionLabels.Length > m_trackBar.Value &&
				 m_trackBar.Value >= 0 )
			{
				m_descriptionLabel.Text = m_descriptionLabels[ m_trackBar.Value ];
			}
		}
	}
}
