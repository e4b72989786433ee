/*
 * Edits one Curve's label, visibility, line style and marker symbol through Windows Forms controls
 * bound to the curve, its Line and its Symbol. Assigning Curve rebinds the controls and reloads
 * the symbol section. Each edit handler then writes the sending control's first binding back to
 * its source and raises Updated so a host can redraw. The symbol type combo box and the fill
 * colour picker are not bound and are handled by hand: changing type replaces the Symbol object,
 * and the fill is stored as a brush. ReadValueChanges pushes values the other way after the curve
 * has changed elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RennoVex.Controls
{
	public class CurveEditorControl : UserControl
	{
		/// <summary>
		/// Filled once from the enum. The same DashStyle values back both the line and symbol
		/// border combo boxes, so a bound SelectedItem matches a listed entry.
		/// </summary>
		protected static DashStyle[] dashStyles = Enum.GetValues(typeof(DashStyle)) as DashStyle[];

		protected static SymbolType[] symbolTypes = Enum.GetValues(typeof(SymbolType)) as SymbolType[];

		/// <summary>
		/// Curve being edited; when it is null, SetLineDataBindings releases the bindings of every
		/// nested control.
		/// </summary>
		protected Curve curve;

		#region Events

		/// <summary>
		/// Backing delegate for Updated; stays null while nobody subscribes, which OnUpdated
		/// checks.
		/// </summary>
		private EventHandler updated;

		public event EventHandler Updated
		{
			add { updated += value; }
			remove { updated -= value; }
		}

		#endregion

		#region Constructors

		public CurveEditorControl()
		{
			InitializeComponent();
			for (int i = 0; i < dashStyles.Length; i++)
			{
				lineTypeComboBox.Items.Add(dashStyles[i]);
				symbolBorderComboBox.Items.Add(dashStyles[i]);
			}
			for (int i = 0; i < symbolTypes.Length; i++)
			{
				symbolTypeComboBox.Items.Add(symbolTypes[i]);
			}
		}

		#endregion

		#region Properties

		public Curve Curve
		{
			get { return curve; }
			// Order matters: first the line bindings and the title are set, then
			// ReadSymbolProperties sets the type and fill controls. Symbol bindings are attached
			// only when a Symbol exists, and are otherwise released so no control stays tied to a
			// previous curve's symbol.
			set
			{
				curve = value;
				SetLineDataBindings();
				SetFrameBoxText();
				ReadSymbolProperties();
				if (curve == null || curve.Symbol == null)
				{ ClearSymbolDataBindings(); }
				else
				{ SetSymbolDataBindings(); }
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Refreshes the symbol section by hand, then re-reads the first binding of every nested
		/// control; each control is given at most one binding here.
		/// </summary>
		public void ReadValueChanges()
		{
			ReadSymbolProperties();
			foreach (Control control in GetAllControls(this))
			{
				if (control.DataBindings.Count > 0)
				{
					control.DataBindings[0].ReadValue();
				}
			}
		}

		protected void ClearDataBindings()
		{
			foreach (Control control in GetAllControls(this))
			{
				control.ReleaseDataBindings();
			}
		}

		/// <summary>
		/// Lazy depth-first walk that yields a parent before its descendants, so controls nested
		/// inside group boxes are reached.
		/// </summary>
		protected static IEnumerable<Control> GetAllControls(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				yield return control;
				foreach (Control child in GetAllControls(control))
				{ yield return child; }
			}
		}

		/// <summary>
		/// Touches only the four symbol-bound controls; line and label bindings stay attached.
		/// </summary>
		protected void ClearSymbolDataBindings()
		{
			symbolSizeNumericUpDown.ReleaseDataBindings();
			symbolBorderComboBox.ReleaseDataBindings();
			symbolBorderWidthNumericUpDown.ReleaseDataBindings();
			symbolBorderColourPickerControl.ReleaseDataBindings();
		}

		/// <summary>
		/// Only the visibility check box is wired here; it writes Checked back to the curve and
		/// raises Updated.
		/// </summary>
		protected void HandleCheckedChangedEvents(Object sender, EventArgs e)
		{
			if (sender == visibleCheckBox)
			{
				if (visibleCheckBox.DataBindings.Count > 0)
				{
					visibleCheckBox.DataBindings[0].WriteValue();
				}
				OnUpdated(new EventArgs());
			}
		}

		protected void HandleColourChangedEvents(Object sender, EventArgs e)
		{
			// Symbol.Fill holds a brush rather than a colour, so the fill picker cannot be bound
			// and a new SolidBrush is built from its colour. With no curve or no symbol, nothing
			// changes.
			if (sender == symbolFillColourPickerControl)
			{
				if (curve == null)
				{ return; }
				if (curve.Symbol == null)
				{ return; }
				curve.Symbol.Fill = new SolidBrush(symbolFillColourPickerControl.Colour);
				OnUpdated(new EventArgs());
			}
			if (sender is Control)
			{
				Control control = sender as Control;
				if (control.DataBindings.Count > 0)
				{
					control.DataBindings[0].WriteValue();
				}
				OnUpdated(new EventArgs());
			}
		}

		protected void HandleSelectionChangeCommittedEvents(Object sender, EventArgs e)
		{
			if (sender == symbolTypeComboBox)
			{
				SymbolType type = (SymbolType)symbolTypeComboBox.SelectedItem;
				if (curve == null)
				{ return; }
				// The old symbol is kept so its size, border and solid fill colour carry over to
				// the new shape. For example, switching a size 8 red-filled Circle to Square gives
				// a size 8 red Square.
				Symbol oldSymbol = curve.Symbol;
				switch (type)
				{
					case SymbolType.Circle:
						curve.Symbol = Symbol.Circle;
						break;
					case SymbolType.DownTriangle:
						curve.Symbol = Symbol.DownTriangle;
						break;
					case SymbolType.Square:
						curve.Symbol = Symbol.Square;
						break;
					case SymbolType.UpTriangle:
						curve.Symbol = Symbol.UpTriangle;
						break;
					// None and any other value: bindings are released before Symbol becomes null
					// so none points at the discarded symbol, and the combo box is forced back to
					// None.
					case SymbolType.None:
					default:
						symbolTypeComboBox.SelectedItem = SymbolType.None;
						ClearSymbolDataBindings();
						curve.Symbol = null;
						break;
				}
				if (oldSymbol != null && curve.Symbol != null)
				{
					curve.Symbol.Size = oldSymbol.Size;
					// The border object is assigned as is, not copied.
					curve.Symbol.Border = oldSymbol.Border;
					// A fill that is not a SolidBrush is not carried over, so the new symbol keeps
					// the fill it came with.
					if (oldSymbol.Fill is SolidBrush)
					{
						curve.Symbol.Fill = new SolidBrush((oldSymbol.Fill as SolidBrush).Color);
					}
				}
				// The bindings were attached to the old symbol object, so the controls are
				// refreshed and rebound to the new one.
				ReadSymbolProperties();
				SetSymbolDataBindings();
			}

			// The symbol type combo box has no binding, so for it this only raises Updated; the
			// line type and border combo boxes write their selection back first.
			if (sender is Control)
			{
				Control control = sender as Control;
				if (control.DataBindings.Count > 0)
				{
					control.DataBindings[0].WriteValue();
				}
				OnUpdated(new EventArgs());
			}
		}

		protected void HandleTextChangedEvents(Object sender, EventArgs e)
		{
			// Handle events where the control that fires the event is set up for
			// two-way databinding.
			if (sender is Control)
			{
				Control control = sender as Control;
				if (control.DataBindings.Count > 0)
				{
					control.DataBindings[0].WriteValue();
				}
				OnUpdated(new EventArgs());
			}
		}

		protected void HandleValueChangedEvents(Object sender, EventArgs e)
		{
			// Handle events where the control that fires the event is set up for
			// two-way databinding.
			if (sender is Control)
			{
				Control control = sender as Control;
				if (control.DataBindings.Count > 0)
				{
					control.DataBindings[0].WriteValue();
				}
				OnUpdated(new EventArgs());
			}
		}

		protected void ReadSymbolProperties()
		{
			// Check whether a curve is associated with this control instance.
			if (curve == null)
			{ return; }
			// Check whether the curve has a symbol.
			if (curve.Symbol == null)
			{
				// The curve does not have a symbol, reset the symbol combobox and
				// other controls to indicate the lack of a symbol.
				symbolTypeComboBox.SelectedItem = SymbolType.None;
				symbolFillColourPickerControl.Colour = Color.Transparent;
				symbolBorderColourPickerControl.Colour = Color.Transparent;
				symbolFillColourPickerControl.Enabled = false;
				symbolSizeNumericUpDown.Enabled = false;
				symbolBorderWidthNumericUpDown.Enabled = false;
				symbolBorderGroupBox.Enabled = false;
			}
			else
			{
				// The curve has a symbol.
				symbolTypeComboBox.SelectedItem = curve.Symbol.Type;
				symbolFillColourPickerControl.Enabled = true;
				symbolSizeNumericUpDown.Enabled = true;
				symbolBorderWidthNumericUpDown.Enabled = true;
				symbolBorderGroupBox.Enabled = true;
				// The picker shows a single colour, so any fill other than a solid brush is
				// displayed as Transparent.
				if (curve.Symbol.Fill is SolidBrush)
				{ symbolFillColourPickerControl.Colour = (curve.Symbol.Fill as SolidBrush).Color; }
				else
				{ symbolFillColourPickerControl.Colour = Color.Transparent; }
			}
		}

		protected void SetFrameBoxText()
		{
			// Restores the title the designer gives the group box when no curve is loaded.
			if (curve == null)
			{
				frameGroupBox.Text = "CurveControl";
				return;
			}
			// The label is compacted with End and Word ellipsis flags to suit the group box width.
			frameGroupBox.Text = frameGroupBox.GetCompactString(
				curve.Label,
				EllipsisFormat.End | EllipsisFormat.Word);
		}

		protected void SetLineDataBindings()
		{
			if (curve == null)
			{
				// Also releases the symbol bindings, because ClearDataBindings walks every nested
				// control.
				ClearDataBindings();
				return;
			}
			labelTextBox.SetDataBinding("Text", curve, "Label");
			lineTypeComboBox.SetDataBinding("SelectedItem", curve.Line, "DashStyle");
			lineColourPickerControl.SetDataBinding("Colour", curve.Line, "Color");
			lineWidthNumericUpDown.SetDataBinding("Value", curve.Line, "Width");
			visibleCheckBox.SetDataBinding("Checked", curve, "Visible");
		}

		protected void SetSymbolDataBindings()
		{
			if (curve == null)
			{ return; }
			if (curve.Symbol == null)
			{ return; }
			symbolSizeNumericUpDown.SetDataBinding("Value", curve.Symbol, "Size");
			symbolBorderComboBox.SetDataBinding("SelectedItem", curve.Symbol.Border, "DashStyle");
			symbolBorderWidthNumericUpDown.SetDataBinding("Value", curve.Symbol.Border, "Width");
			symbolBorderColourPickerControl.SetDataBinding("Colour", curve.Symbol.Border, "Color");
			//symbolFillColourPickerControl called explicitly due to type clash
		}

		/// <summary>
		/// Raises Updated with this control as sender; all edit handlers funnel through here.
		/// </summary>
		protected virtual void OnUpdated(EventArgs e)
		{
			if (updated != null)
			{ updated(this, e); }
		}

		/// <summary>
		/// Disposes the designer container, then lets the base class release the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{ components.Dispose(); }
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.frameGroupBox = new System.Windows.Forms.GroupBox();
			this.visibleCheckBox = new System.Windows.Forms.CheckBox();
			this.labelTextBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.symbolBorderGroupBox = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.symbolBorderComboBox = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.symbolBorderWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.symbolBorderColourPickerControl = new RennoVex.Controls.ColourPickerControl();
			this.symbolFillGroupBox = new System.Windows.Forms.GroupBox();
			this.symbolFillColourPickerControl = new RennoVex.Controls.ColourPickerControl();
			this.label3 = new System.Windows.Forms.Label();
			this.symbolTypeComboBox = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.symbolSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.lineGroupBox = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.lineTypeComboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.lineColourPickerControl = new RennoVex.Controls.ColourPickerControl();
			this.frameGroupBox.SuspendLayout();
			this.symbolBorderGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.symbolBorderWidthNumericUpDown)).BeginInit();
			this.symbolFillGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.symbolSizeNumericUpDown)).BeginInit();
			this.lineGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.lineWidthNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// frameGroupBox
			// 
			this.frameGroupBox.Controls.Add(this.visibleCheckBox);
			this.frameGroupBox.Controls.Add(this.labelTextBox);
			this.frameGroupBox.Controls.Add(this.label7);
			this.frameGroupBox.Controls.Add(this.symbolBorderGroupBox);
			this.frameGroupBox.Controls.Add(this.symbolFillGroupBox);
			this.frameGroupBox.Controls.Add(this.lineGroupBox);
			this.frameGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.frameGroupBox.Location = new System.Drawing.Point(0, 0);
			this.frameGroupBox.Name = "frameGroupBox";
			this.frameGroupBox.Size = new System.Drawing.Size(191, 351);
			this.frameGroupBox.TabIndex = 0;
			this.frameGroupBox.TabStop = false;
			this.frameGroupBox.Text = "CurveControl";
			// 
			// visibleCheckBox
			// 
			this.visibleCheckBox.Location = new System.Drawing.Point(12, 47);
			this.visibleCheckBox.Name = "visibleCheckBox";
			this.visibleCheckBox.Size = new System.Drawing.Size(167, 24);
			this.visibleCheckBox.TabIndex = 9;
			this.visibleCheckBox.Text = "Visible?";
			this.visibleCheckBox.UseVisualStyleBackColor = true;
			this.visibleCheckBox.CheckedChanged += new System.EventHandler(this.HandleCheckedChangedEvents);
			// 
			// labelTextBox
			// 
			this.labelTextBox.Location = new System.Drawing.Point(50, 21);
			this.labelTextBox.Name = "labelTextBox";
			this.labelTextBox.Size = new System.Drawing.Size(129, 20);
			this.labelTextBox.TabIndex = 8;
			this.labelTextBox.TextChanged += new System.EventHandler(this.HandleTextChangedEvents);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(12, 19);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(38, 23);
			this.label7.TabIndex = 7;
			this.label7.Text = "Label";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// symbolBorderGroupBox
			// 
			this.symbolBorderGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.symbolBorderGroupBox.Controls.Add(this.label5);
			this.symbolBorderGroupBox.Controls.Add(this.symbolBorderComboBox);
			this.symbolBorderGroupBox.Controls.Add(this.label6);
			this.symbolBorderGroupBox.Controls.Add(this.symbolBorderWidthNumericUpDown);
			this.symbolBorderGroupBox.Controls.Add(this.symbolBorderColourPickerControl);
			this.symbolBorderGroupBox.Location = new System.Drawing.Point(6, 257);
			this.symbolBorderGroupBox.Name = "symbolBorderGroupBox";
			this.symbolBorderGroupBox.Size = new System.Drawing.Size(179, 86);
			this.symbolBorderGroupBox.TabIndex = 6;
			this.symbolBorderGroupBox.TabStop = false;
			this.symbolBorderGroupBox.Text = "Symbol border";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(6, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(38, 23);
			this.label5.TabIndex = 4;
			this.label5.Text = "Type";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// symbolBorderComboBox
			// 
			this.symbolBorderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.symbolBorderComboBox.FormattingEnabled = true;
			this.symbolBorderComboBox.Location = new System.Drawing.Point(44, 18);
			this.symbolBorderComboBox.Name = "symbolBorderComboBox";
			this.symbolBorderComboBox.Size = new System.Drawing.Size(129, 21);
			this.symbolBorderComboBox.TabIndex = 3;
			this.symbolBorderComboBox.SelectionChangeCommitted += new System.EventHandler(this.HandleSelectionChangeCommittedEvents);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(80, 45);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(38, 23);
			this.label6.TabIndex = 2;
			this.label6.Text = "Width";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// symbolBorderWidthNumericUpDown
			// 
			this.symbolBorderWidthNumericUpDown.Location = new System.Drawing.Point(118, 47);
			this.symbolBorderWidthNumericUpDown.Name = "symbolBorderWidthNumericUpDown";
			this.symbolBorderWidthNumericUpDown.Size = new System.Drawing.Size(55, 20);
			this.symbolBorderWidthNumericUpDown.TabIndex = 1;
			this.symbolBorderWidthNumericUpDown.ValueChanged += new System.EventHandler(this.HandleValueChangedEvents);
			// 
			// symbolBorderColourPickerControl
			// 
			this.symbolBorderColourPickerControl.Colour = System.Drawing.SystemColors.ActiveCaption;
			this.symbolBorderColourPickerControl.Label = "Colour";
			this.symbolBorderColourPickerControl.Location = new System.Drawing.Point(6, 44);
			this.symbolBorderColourPickerControl.Name = "symbolBorderColourPickerControl";
			this.symbolBorderColourPickerControl.Size = new System.Drawing.Size(68, 24);
			this.symbolBorderColourPickerControl.TabIndex = 0;
			this.symbolBorderColourPickerControl.ColourChanged += new System.EventHandler(this.HandleColourChangedEvents);
			// 
			// symbolFillGroupBox
			// 
			this.symbolFillGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.symbolFillGroupBox.Controls.Add(this.symbolFillColourPickerControl);
			this.symbolFillGroupBox.Controls.Add(this.label3);
			this.symbolFillGroupBox.Controls.Add(this.symbolTypeComboBox);
			this.symbolFillGroupBox.Controls.Add(this.label4);
			this.symbolFillGroupBox.Controls.Add(this.symbolSizeNumericUpDown);
			this.symbolFillGroupBox.Location = new System.Drawing.Point(6, 165);
			this.symbolFillGroupBox.Name = "symbolFillGroupBox";
			this.symbolFillGroupBox.Size = new System.Drawing.Size(179, 86);
			this.symbolFillGroupBox.TabIndex = 5;
			this.symbolFillGroupBox.TabStop = false;
			this.symbolFillGroupBox.Text = "Symbol fill";
			// 
			// symbolFillColourPickerControl
			// 
			this.symbolFillColourPickerControl.Colour = System.Drawing.SystemColors.ActiveCaption;
			this.symbolFillColourPickerControl.Label = "Colour";
			this.symbolFillColourPickerControl.Location = new System.Drawing.Point(6, 45);
			this.symbolFillColourPickerControl.Name = "symbolFillColourPickerControl";
			this.symbolFillColourPickerControl.Size = new System.Drawing.Size(68, 24);
			this.symbolFillColourPickerControl.TabIndex = 5;
			this.symbolFillColourPickerControl.ColourChanged += new System.EventHandler(this.HandleColourChangedEvents);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(6, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(38, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "Type";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// symbolTypeComboBox
			// 
			this.symbolTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.symbolTypeComboBox.FormattingEnabled = true;
			this.symbolTypeComboBox.Location = new System.Drawing.Point(44, 18);
			this.symbolTypeComboBox.Name = "symbolTypeComboBox";
			this.symbolTypeComboBox.Size = new System.Drawing.Size(129, 21);
			this.symbolTypeComboBox.TabIndex = 3;
			this.symbolTypeComboBox.SelectionChangeCommitted += new System.EventHandler(this.HandleSelectionChangeCommittedEvents);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(80, 45);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(38, 23);
			this.label4.TabIndex = 2;
			this.label4.Text = "Size";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// symbolSizeNumericUpDown
			// 
			this.symbolSizeNumericUpDown.Location = new System.Drawing.Point(118, 47);
			this.symbolSizeNumericUpDown.Name = "symbolSizeNumericUpDown";
			this.symbolSizeNumericUpDown.Size = new System.Drawing.Size(55, 20);
			this.symbolSizeNumericUpDown.TabIndex = 1;
			this.symbolSizeNumericUpDown.ValueChanged += new System.EventHandler(this.HandleValueChangedEvents);
			// 
			// lineGroupBox
			// 
			this.lineGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lineGroupBox.Controls.Add(this.label2);
			this.lineGroupBox.Controls.Add(this.lineTypeComboBox);
			this.lineGroupBox.Controls.Add(this.label1);
			this.lineGroupBox.Controls.Add(this.lineWidthNumericUpDown);
			this.lineGroupBox.Controls.Add(this.lineColourPickerControl);
			this.lineGroupBox.Location = new System.Drawing.Point(6, 73);
			this.lineGroupBox.Name = "lineGroupBox";
			this.lineGroupBox.Size = new System.Drawing.Size(179, 86);
			this.lineGroupBox.TabIndex = 0;
			this.lineGroupBox.TabStop = false;
			this.lineGroupBox.Text = "Line";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 23);
			this.label2.TabIndex = 4;
			this.label2.Text = "Type";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lineTypeComboBox
			// 
			this.lineTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lineTypeComboBox.FormattingEnabled = true;
			this.lineTypeComboBox.Location = new System.Drawing.Point(44, 18);
			this.lineTypeComboBox.Name = "lineTypeComboBox";
			this.lineTypeComboBox.Size = new System.Drawing.Size(129, 21);
			this.lineTypeComboBox.TabIndex = 3;
			this.lineTypeComboBox.SelectionChangeCommitted += new System.EventHandler(this.HandleSelectionChangeCommittedEvents);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(80, 45);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Width";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lineWidthNumericUpDown
			// 
			this.lineWidthNumericUpDown.Location = new System.Drawing.Point(118, 47);
			this.lineWidthNumericUpDown.Name = "lineWidthNumericUpDown";
			this.lineWidthNumericUpDown.Size = new System.Drawing.Size(55, 20);
			this.lineWidthNumericUpDown.TabIndex = 1;
			this.lineWidthNumericUpDown.ValueChanged += new System.EventHandler(this.HandleValueChangedEvents);
			// 
			// lineColourPickerControl
			// 
			this.lineColourPickerControl.Colour = System.Drawing.SystemColors.ActiveCaption;
			this.lineColourPickerControl.Label = "Colour";
			this.lineColourPickerControl.Location = new System.Drawing.Point(6, 44);
			this.lineColourPickerControl.Name = "lineColourPickerControl";
			this.lineColourPickerControl.Size = new System.Drawing.Size(68, 24);
			this.lineColourPickerControl.TabIndex = 0;
			this.lineColourPickerControl.ColourChanged += new System.EventHandler(this.HandleColourChangedEvents);
			// 
			// CurveEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.frameGroupBox);
			this.Name = "CurveEditorControl";
			this.Size = new System.Drawing.Size(191, 351);
			this.frameGroupBox.ResumeLayout(false);
			this.frameGroupBox.PerformLayout();
			this.symbolBorderGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.symbolBorderWidthNumericUpDown)).EndInit();
			this.symbolFillGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.symbolSizeNumericUpDown)).EndInit();
			this.lineGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.lineWidthNumericUpDown)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Designer component container; Dispose only disposes it when it is non-null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private CheckBox visibleCheckBox;
		private Label label7;
		private TextBox labelTextBox;
		private GroupBox symbolBorderGroupBox;
		private ComboBox symbolBorderComboBox;
		private Label label5;
		private GroupBox symbolFillGroupBox;
		private NumericUpDown lineWidthNumericUpDown;
		private NumericUpDown symbolBorderWidthNumericUpDown;
		private NumericUpDown symbolSizeNumericUpDown;
        private ColourPickerControl lineColourPickerControl;
        private ColourPickerControl symbolFillColourPickerControl;
		private ComboBox symbolTypeComboBox;
        private Label label3;
		private Label label4;
		private ColourPickerControl symbolBorderColourPickerControl;
		private Label label6;
		private ComboBox lineTypeComboBox;
		private Label label2;
		private Label label1;
		private GroupBox lineGroupBox;
		private GroupBox frameGroupBox;

		#endregion
	}
}
