/*
 * Lays out a docked label panel beside a control that a subclass supplies, and routes tool tip
 * text and error messages to that control. Subclasses override Control to return their own input
 * control, which the ToolTip and ErrorMessage setters then target. LabelDock docks the label panel
 * and picks a text alignment that points the label toward the rest of the control.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ApplicationFramework.Controls.LabelledControls
{
	/// <summary>
	/// LabelledControl is a base class for controls that
	/// need a label and optional error provider.
	/// </summary>
	public class LabelledControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Holds the tool tip text so the ToolTip getter can return it; the setter applies it to
		/// both the label and Control.
		/// </summary>
		string m_toolTipText;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_label;
		private System.Windows.Forms.ErrorProvider m_errorProvider;
		private System.Windows.Forms.ToolTip m_toolTip;
		private System.Windows.Forms.Panel m_labelPanel;

		public LabelledControl()
		{
			InitializeComponent();
		}

		[
		Browsable(true),
		Localizable(true),
		Category("LabelledControl"),
		Description("Label text")
		]
		public string Label
		{
			get{return m_label.Text;}
			set{m_label.Text = value;}
		}

		[
		Browsable(true),
		Category("LabelledControl"),
		Description("Width of the label")
		]
		public int LabelWidth
		{
			get{return m_labelPanel.Width;}
			set{m_labelPanel.Width = value;}
		}

		[
		Browsable(true),
		Localizable(true),
		Category("LabelledControl"),
		Description("Tool tip for the control")
		]
		public string ToolTip
		{
			get{return m_toolTipText;}
			set
			{
				m_toolTipText = value;
				// The ToolTip getter reads m_toolTipText, so the field must be assigned on the
				// line above before these calls.
				m_toolTip.SetToolTip(m_label, ToolTip);
				m_toolTip.SetToolTip(Control, ToolTip);
			}
		}

		[Browsable(false)]
		public string ErrorMessage
		{
			// Write-only; the error icon is attached to Control, and an empty string clears it.
			set{m_errorProvider.SetError(Control,value);}
		}

		[
		Browsable(true),
		Category("LabelledControl"),
		Description("Gets or sets the alignment for the label in the control.")
		]
		public ContentAlignment LabelAlign
		{
			get{return m_label.TextAlign;}
			set{m_label.TextAlign = value;}
		}

		[
		Browsable(true),
		Category("LabelledControl"),
		Description("Gets or sets the docking for the label in the control.")
		]
		public DockStyle LabelDock
		{
			get{return m_labelPanel.Dock;}
			set
			{
				m_labelPanel.Dock = value;

				// Each dock side aligns the text toward the opposite edge; for example, Left gives
				// MiddleRight and Top gives BottomCenter, and every DockStyle value is handled.
				switch(value)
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
		/// Returns null here; subclasses override it with the control that tool tips and error
		/// icons attach to.
		/// </summary>
		protected virtual Control Control{get{return null;}}

		protected override void Dispose( bool disposing )
		{
			// The components container owns the error provider and tool tip, so disposing it
			// releases both.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelledControl));
			this.m_label = new System.Windows.Forms.Label();
			this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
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
		#endregion
	}
}
