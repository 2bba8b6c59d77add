/*
 * Gives the base LabelledControl a docked panel holding a text label, and exposes that label's
 * text and alignment as designer-visible properties.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ApplicationFramework.Controls.LabelledControls
{
    public class LabelledLabel : LabelledControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel m_panel;
        private Label m_displayLabel;

        public LabelledLabel()
        {
            // Creates the panel and label that Control and both properties read; before this runs
            // they are null.
            InitializeComponent();
        }


        protected override Control Control
        {
            // Hands the base class the panel rather than the label, so the panel's 8-pixel bottom
            // padding stays under the docked label.
            get { return m_panel; }
        }

        [Category("LabelledLabel")]
        [Description("Gets or sets the text in the label.")]
        [Browsable(true)]
        public string LabelText
        {
            // Reads and writes go straight to the inner label, so no separate copy of the text is
            // kept.
            get { return m_displayLabel.Text; }
            set { m_displayLabel.Text = value; }
        }

        [Browsable(true)]
        [Category("LabelledLabel")]
        [Description("Gets or sets the alignment of the display label text.")]
        public ContentAlignment DisplayLabelAlign
        {
            get { return m_displayLabel.TextAlign; }
            set { m_displayLabel.TextAlign = value; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this branch is skipped here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_panel = new System.Windows.Forms.Panel();
            this.m_displayLabel = new System.Windows.Forms.Label();
            this.m_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_panel
            // 
            this.m_panel.Controls.Add(this.m_displayLabel);
            this.m_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_panel.Location = new System.Drawing.Point(112, 0);
            this.m_panel.Name = "m_panel";
            this.m_panel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.m_panel.Size = new System.Drawing.Size(272, 26);
            this.m_panel.TabIndex = 2;
            // 
            // m_displayLabel
            // 
            this.m_displayLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_displayLabel.Location = new System.Drawing.Point(0, 0);
            this.m_displayLabel.Name = "m_displayLabel";
            this.m_displayLabel.Size = new System.Drawing.Size(272, 18);
            this.m_displayLabel.TabIndex = 0;
            this.m_displayLabel.Text = "Label text";
            this.m_displayLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelledLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.m_panel);
            this.Name = "LabelledLabel";
            this.Controls.SetChildIndex(this.m_panel, 0);
            this.m_panel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
