/*
 * Wraps a drop-down-list ComboBox in the labelled base control. It exposes the box's data binding,
 * items, sorting, selection and enabled state as properties, and re-raises its selection events as
 * this control's own. Native SelectedIndexChanged and SelectedValueChanged from the inner box pass
 * through OnSelectedIndexChanged and OnSelectedValueChanged. Those are muted by m_isSettingValue
 * while a property setter writes to the inner box, and the setter raises one event itself after
 * clearing the flag. Overriding Control hands the inner box to the base class for tool tips and
 * error display.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ApplicationFramework.Controls.LabelledControls
{
	public class LabelledComboBox : LabelledControl
	{
		IContainer components;
		ComboBox m_comboBox;
		/// <summary>
		/// True only while a selection setter writes to m_comboBox, so the inner box's own change
		/// events are swallowed and the setter can raise a single event afterwards.
		/// </summary>
		bool m_isSettingValue;

		public LabelledComboBox()
		{
			InitializeComponent();
		}

		void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LabelledComboBox));
			this.m_comboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// m_comboBox
			// 
			resources.ApplyResources( this.m_comboBox, "m_comboBox" );
			this.m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_comboBox.FormattingEnabled = true;
			this.m_comboBox.Name = "m_comboBox";
			this.m_comboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
			this.m_comboBox.SelectedValueChanged += new System.EventHandler(this.ComboBox_SelectedValueChanged);
			// 
			// LabelledComboBox
			// 
			resources.ApplyResources( this, "$this" );
			this.Controls.Add(this.m_comboBox);
			this.Name = "LabelledComboBox";
			this.Controls.SetChildIndex(this.m_comboBox, 0);
			this.ResumeLayout(false);
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Supplies the inner combo box to the base class, which attaches its tool tip and error
		/// icon to whatever this returns.
		/// </summary>
		protected override Control Control
		{
			get { return m_comboBox; }
		}

		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Data source to display in the combo box" )]
		public object DataSource
		{
			get { return m_comboBox.DataSource; }
			set { m_comboBox.DataSource = value; }
		}

		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Display member of the data source for the combo box" )]
		public string DisplayMember
		{
			get { return m_comboBox.DisplayMember; }
			set { m_comboBox.DisplayMember = value; }
		}

		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Value member of the data source for the combo box" )]
		public string ValueMember
		{
			get { return m_comboBox.ValueMember; }
			set { m_comboBox.ValueMember = value; }
		}

		[Browsable( false )]
		public object SelectedValue
		{
			get { return m_comboBox.SelectedValue; }
			set
			{
				if ( value != m_comboBox.SelectedValue )
				{
					// Both assignments below run with raising suppressed, so callers get one
					// SelectedValueChanged from the call after the flag is cleared; native index
					// changes are swallowed too, so this setter never raises SelectedIndexChanged.
					m_isSettingValue = true;
					m_comboBox.SelectedValue = value;
					if ( m_comboBox.SelectedIndex == -1 )
					{
						// The selection seems to fall back to -1 sometimes when the
						// SelectedValue is set.  So restore with another attempt.

						m_comboBox.SelectedValue = value;
					}
					m_isSettingValue = false;
					OnSelectedValueChanged( EventArgs.Empty );
				}
			}
		}

		[Browsable( false )]
		public string SelectedText
		{
			get { return m_comboBox.Text; }
		}

		[Browsable( false )]
		public int SelectedIndex
		{
			get { return m_comboBox.SelectedIndex; }
			set
			{
				if ( value != m_comboBox.SelectedIndex )
				{
					// Only SelectedIndexChanged is raised afterwards; the value-change event the
					// inner box fires for the new index is swallowed by the flag.
					m_isSettingValue = true;
					m_comboBox.SelectedIndex = value;
					m_isSettingValue = false;
					OnSelectedIndexChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Implemented by disabling the inner box, so read-only also greys it out and keeps it from
		/// taking focus.
		/// </summary>
		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Sets whether or not the user can interact with the combo box" )]
		public bool ReadOnly
		{
			get
			{
				return !m_comboBox.Enabled;
			}
			set
			{
				m_comboBox.Enabled = !value;
			}
		}

		/// <summary>
		/// Once DataSource is set, the items come from the source and this collection cannot be
		/// changed directly.
		/// </summary>
		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Gets the items in the combo box" )]
		public ComboBox.ObjectCollection Items
		{
			get
			{
				return m_comboBox.Items;
			}
		}

		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Whether or not the combo box items are sorted." )]
		public bool Sorted
		{
			get
			{
				return m_comboBox.Sorted;
			}
			set
			{
				m_comboBox.Sorted = value;
			}
		}

		[Browsable(false)]
		public object SelectedItem
		{
			get { return m_comboBox.SelectedItem; }
			set
			{
				if ( m_comboBox.SelectedItem != value )
				{
					// Like the SelectedValue setter, this raises only SelectedValueChanged, never
					// SelectedIndexChanged.
					m_isSettingValue = true;
					m_comboBox.SelectedItem = value;
					m_isSettingValue = false;

					OnSelectedValueChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Designer serialization convention: returning false keeps the designer from writing
		/// SelectedItem into generated initialization code.
		/// </summary>
		protected bool ShouldSerializeSelectedItem()
		{
			return false;
		}

		/// <summary>
		/// The members are assigned before DataSource so they are already in place when the source
		/// attaches; in the other order the box would first bind with no value member and report
		/// list items, such as DataRowView objects, as the selected value.
		/// </summary>
		public void SetDataBinding( object dataSource, string displayMember, string valueMember )
		{
			m_comboBox.DisplayMember = displayMember;
			m_comboBox.ValueMember = valueMember;
			m_comboBox.DataSource = dataSource;
		}

		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Occurs when the selected value in the combo box changes" )]
		public event EventHandler SelectedValueChanged;

		[Browsable( true )]
		[Category( "LabelledComboBox" )]
		[Description( "Occurs when the selected index in the combo box changes" )]
		public event EventHandler SelectedIndexChanged;

		void ComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Null values, as with no selection, are not forwarded.
			if ( m_comboBox.SelectedValue == null )
			{
				return;
			}

			if ( m_comboBox.SelectedValue is DataRowView )
			{
				// When the value member can't be resolved the combo box returns
				// a data row view as the value; ignore that.

				return;
			}

			OnSelectedValueChanged( e );
		}

		void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index changes are forwarded unfiltered, including a change to -1.
			OnSelectedIndexChanged( e );
		}

		void OnSelectedValueChanged( EventArgs e )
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

		void OnSelectedIndexChanged( EventArgs e )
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
	}
}
