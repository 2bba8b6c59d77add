/*
 * Base user control that pairs a label, held in a docked panel, with an editing control supplied
 * by a subclass through the Control property. The label text, width, alignment and docking, the
 * tool tip and the error message are all set here. The tool tip attaches to both the label and
 * whatever Control returns, and the error provider attaches to Control. The base returns null, so
 * subclasses override it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ApplicationFramework.Controls.LabelledControls
{
	public class LabelledControl : UserControl
	{
		/// <summary>
		/// Backing value for the ToolTip property, whose setter applies it to both the label and
		/// the subclass control.
		/// </summary>
		string m_toolTipText;
		IContainer components;
		Label m_label;
		ErrorProvider m_errorProvider;
		ToolTip m_toolTip;
		Panel m_labelPanel;

		public LabelledControl()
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

		[Browsable( true )]
		[Localizable( true )]
		[Category( "LabelledControl" )]
		[Description( "Label text" )]
		public string Label
		{
			get { return m_label.Text; }
			set
			{
				m_label.Text = value;
			}
		}

		[Browsable( true )]
		[Category( "LabelledControl" )]
		[Description( "Width of the label" )]
		public int LabelWidth
		{
			// Sizes the panel holding the label rather than the label itself, so the width only
			// matters while the panel is docked Left or Right.
			get { return m_labelPanel.Width; }
			set
			{
				m_labelPanel.Width = value;
			}
		}

		[Browsable(true)]
		[Localizable( true )]
		[Category("LabelledControl")]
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
				m_toolTip.SetToolTip( Control, ToolTip );
			}
		}

		/// <summary>
		/// Write-only; a non-empty string shows the error icon next to the subclass control, and an
		/// empty string clears it.
		/// </summary>
		[Browsable(false)]
		public string ErrorMessage
		{
			set
			{
				m_errorProvider.SetError( Control, value );
			}
		}

		[Browsable(true)]
		[Category("LabelledControl")]
		[Description("Gets or sets the alignment for the label in the control.")]
		public ContentAlignment LabelAlign
		{
			get { return m_label.TextAlign; }
			set{ m_label.TextAlign = value; }
		}

		[Browsable( true )]
		[Category( "LabelledControl" )]
		[Description( "Gets or sets the docking for the label in the control." )]
		public DockStyle LabelDock
		{
			get { return m_labelPanel.Dock; }
			set
			{
				m_labelPanel.Dock = value;
				// Aligns the text towards the editing control: docked Left it sits MiddleRight and
				// docked Top it sits BottomCenter, while Fill and None centre it.
				switch ( value )
				{
				case DockStyle.Bottom:
					m_label.TextAlign = ContentAlignment.TopCenter;
					break;
				case DockStyle.Fill:
					m_label.TextAlign = ContentAlignment.MiddleCenter;
					break;
				case DockStyle.Left:
					m_label.TextAlign = ContentAlignment.MiddleRight;
					break;
				case DockStyle.None:
					m_label.TextAlign = ContentAlignment.MiddleCenter;
					break;
				case DockStyle.Right:
					m_label.TextAlign = ContentAlignment.MiddleLeft;
					break;
				case DockStyle.Top:
					m_label.TextAlign = ContentAlignment.BottomCenter;
					break;
				}
			}
		}

		/// <summary>
		/// Overridden by each labelled control to return its editing control; tool tips and error
		/// messages target this.
		/// </summary>
		protected virtual Control Control
		{
			get { return null; }
		}

		void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LabelledControl));
			this.m_label = new System.Windows.Forms.Label();
			this.m_errorProvider = new System.Windows.Forms.ErrorProvider(components);
			this.m_toolTip = new System.Windows.Forms.ToolTip(components);
			this.m_labelPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
			this.m_labelPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_label
			// 
			resources.ApplyResources(this.m_label, "m_label");
			this.m_label.Name = "m_label";
			// 
			// m_errorProvider
			// 
			this.m_errorProvider.ContainerControl = this;
			// 
			// m_labelPanel
			// 
			this.m_labelPanel.Controls.Add(this.m_label);
			resources.ApplyResources(this.m_labelPanel, "m_labelPanel");
			this.m_labelPanel.Name = "m_labelPanel";
			// 
			// LabelledControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_labelPanel);
			this.Name = "LabelledControl";
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
			this.m_labelPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
