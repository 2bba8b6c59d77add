/*
 * Wraps a single drop-down-list ComboBox in a LabelledControl, passing its data-binding and
 * selection properties straight through and re-raising its selection events as this control's own
 * SelectedValueChanged and SelectedIndexChanged. Programmatic sets of SelectedValue, SelectedIndex
 * and SelectedItem raise the flag in m_isSettingValue, so the events the inner combo fires while
 * the value changes are dropped. After clearing the flag, each setter raises exactly one event
 * itself. Changes made by the user reach subscribers through the ComboBox_ handlers, except value
 * changes whose new value is null or a DataRowView.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

namespace ApplicationFramework.Controls.LabelledControls
{
	public class LabelledComboBox : LabelledControl
	{
		#region DesignerField
		private System.ComponentModel.IContainer components;
		private ComboBox m_comboBox;
		#endregion

		#region Fields
		/// <summary>
		/// True only while one of the selection setters is writing to the inner combo box; both On…
		/// methods return early while it is set, so subscribers never see the intermediate events
		/// of a programmatic change.
		/// </summary>
		private bool m_isSettingValue;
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelledComboBox));
			this.m_comboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// m_comboBox
			// 
			resources.ApplyResources(this.m_comboBox, "m_comboBox");
			this.m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_comboBox.FormattingEnabled = true;
			this.m_comboBox.Name = "m_comboBox";
			this.m_comboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
			this.m_comboBox.SelectedValueChanged += new System.EventHandler(this.ComboBox_SelectedValueChanged);
			// 
			// LabelledComboBox
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_comboBox);
			this.Name = "LabelledComboBox";
			this.Controls.SetChildIndex(this.m_comboBox, 0);
			this.ResumeLayout(false);
		}
		#endregion

		#region Constructors
		public LabelledComboBox()
		{
			InitializeComponent();
		}
		#endregion

		#region Public
		protected override Control Control
		{
			get
			{
				return m_comboBox;
			}
		}

		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Description("Data source to display in the combo box")]
		[System.ComponentModel.Browsable(true)]
		public object DataSource
		{
			get
			{
				return m_comboBox.DataSource;
			}
			set
			{
				m_comboBox.DataSource = value;
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Description("Display member of the data source for the combo box")]
		public string DisplayMember
		{
			get
			{
				return m_comboBox.DisplayMember;
			}
			set
			{
				m_comboBox.DisplayMember = value;
			}
		}

		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Description("Value member of the data source for the combo box")]
		[System.ComponentModel.Browsable(true)]
		public string ValueMember
		{
			get
			{
				return m_comboBox.ValueMember;
			}
			set
			{
				m_comboBox.ValueMember = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public object SelectedValue
		{
			get
			{
				return m_comboBox.SelectedValue;
			}
			set
			{
				// This is an object reference comparison, so two separately boxed equal values,
				// such as two boxed 5s, count as different and the assignment and event still go
				// ahead.
				if ( value != m_comboBox.SelectedValue )
				{
					m_isSettingValue = true;
					m_comboBox.SelectedValue = value;

					// If the first assignment leaves nothing selected (index -1), the same value
					// is assigned once more before the flag is cleared.
					if ( m_comboBox.SelectedIndex == -1 )
					{
						m_comboBox.SelectedValue = value;
					}

					m_isSettingValue = false;

					// Raised after the flag is cleared, so a programmatic set produces one
					// SelectedValueChanged and no SelectedIndexChanged, even when the selected
					// index moved.
					OnSelectedValueChanged( EventArgs.Empty );
				}
			}
		}

		[System.ComponentModel.Browsable(false)]
		public string SelectedText
		{
			get { return m_comboBox.Text; }
		}

		[System.ComponentModel.Browsable(false)]
		public int SelectedIndex
		{
			get
			{
				return m_comboBox.SelectedIndex;
			}
			set
			{
				if ( value != m_comboBox.SelectedIndex )
				{
					// The inner combo's SelectedValueChanged, fired by this index change, is
					// suppressed too, so setting SelectedIndex raises only SelectedIndexChanged.
					m_isSettingValue = true;
					m_comboBox.SelectedIndex = value;
					m_isSettingValue = false;

					OnSelectedIndexChanged( EventArgs.Empty );
				}
			}
		}

		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Sets whether or not the user can interact with the combo box")]
		public bool ReadOnly
		{
			get
			{
				// ReadOnly is the inverse of the inner combo's Enabled state, so a read-only box
				// is also greyed out.
				return !m_comboBox.Enabled;
			}
			set
			{
				m_comboBox.Enabled = !value;
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Description("Gets the items in the combo box")]
		public ComboBox.ObjectCollection Items
		{
			get { return m_comboBox.Items; }
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Description("Whether or not the combo box items are sorted.")]
		public bool Sorted
		{
			get { return m_comboBox.Sorted; }
			set { m_comboBox.Sorted = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public object SelectedItem
		{
			get
			{
				return m_comboBox.SelectedItem;
			}
			set
			{
				if ( m_comboBox.SelectedItem != value )
				{
					m_isSettingValue = true;

					m_comboBox.SelectedItem = value;

					m_isSettingValue = false;

					OnSelectedValueChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Returning false keeps SelectedItem out of the designer-generated initialisation code.
		/// </summary>
		protected bool ShouldSerializeSelectedItem()
		{
			return false;
		}

		public void SetDataBinding( object dataSource, string displayMember, string valueMember )
		{
			// Both members are assigned before DataSource, so attaching the source already uses
			// the intended display and value members.
			this.m_comboBox.DisplayMember = displayMember;
			this.m_comboBox.ValueMember = valueMember;
			this.m_comboBox.DataSource = dataSource;
		}

		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Occurs when the selected value in the combo box changes")]
		public new event EventHandler SelectedValueChanged;
		[System.ComponentModel.Description("Occurs when the selected index in the combo box changes")]
		[System.ComponentModel.Category("LabelledComboBox")]
		[System.ComponentModel.Browsable(true)]
		public new event EventHandler SelectedIndexChanged;
		#endregion

		#region EventHandling
		private void ComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// A null value or a DataRowView value (the value seen when ValueMember does not yet
			// resolve against a DataView-backed source) is not forwarded as a value change.
			if (m_comboBox.SelectedValue == null)
			{
				return;
			}

			if ( m_comboBox.SelectedValue is DataRowView )
			{
				return;
			}
			OnSelectedValueChanged( e );
		}

		private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedIndexChanged( e );
		}

		/// <summary>
		/// Guarded by m_isSettingValue, so it only reaches subscribers for user-driven changes or
		/// after a setter has finished.
		/// </summary>
		private void OnSelectedValueChanged( EventArgs e )
		{
			if ( m_isSettingValue )
			{
				return;
			}

			if ( SelectedValueChanged != null )
			{
				SelectedValueChanged( this, e );
			}
		}

		private void OnSelectedIndexChanged( EventArgs e )
		{
			if ( m_isSettingValue )
			{
				return;
			}

			if ( SelectedIndexChanged != null )
			{
				SelectedIndexChanged( this, e );
			}
		}
		#endregion
	}
}
