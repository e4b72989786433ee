/*
 * Lets the user pick one curve of a CurveList from a combo box and edit it in an embedded
 * CurveEditorControl. Every Updated event from that control redraws the parent graph and, when a
 * label changes, rebuilds the combo box. When a curve is selected, a CurveProperties snapshot is
 * taken, and Discard changes writes it back onto the curve.
 */
using System;
using System.Windows.Forms;

namespace RennoVex.Controls
{
	public class CurveEditorForm : Form
	{
		/// <summary>
		/// Label seen at the last rebuild; it stays null until a curve is first renamed.
		/// </summary>
		protected string previousLabel;

		/// <summary>
		/// One-shot flag: the selection handler skips the next event it sees and clears the flag.
		/// </summary>
		protected volatile bool suppressSelectionChangeCommittedEvents;

		protected CurveList curveList;

		/// <summary>
		/// Snapshot of the selected curve taken at selection time; Discard changes writes it back.
		/// </summary>
		protected CurveProperties savedProperties;

		protected NoiseGraph parentGraph;

		#region Constructors

		public CurveEditorForm()
		{
			InitializeComponent();
			curveControl.Updated += HandleCurveControlUpdatedEvents;
		}

		#endregion

		#region Properties

		public CurveList CurveList
		{
			get { return curveList; }
			set
			{
				// Rebuilds the entries; selecting index 0 makes the selection handler load the
				// first curve.
				curveList = value;
				PopulateCurveSelectorCombobox();
				if (curveList != null && curveList.Count > 0)
				{
					curveSelectorComboBox.SelectedIndex = 0;
				}
			}
		}

		public NoiseGraph ParentGraph
		{
			get { return parentGraph; }
			set { parentGraph = value; }
		}

		#endregion

		#region Methods

		#region Event handling

		protected void HandleButtonClickEvents(Object sender, EventArgs e)
		{
			if (sender == discardChangesButton)
			{
				if (curveControl.Curve == null)
				{ return; }
				if (savedProperties == null)
				{ return; }
				// Restores the snapshot, redraws the graph, then reassigns the same curve so the
				// bound controls re-read the restored values.
				savedProperties.WriteProperties(curveControl.Curve);
				if (parentGraph != null)
				{ parentGraph.Refresh(); }
				curveControl.Curve = curveControl.Curve; // Provoke databinding.
			}
		}

		protected void HandleCurveControlUpdatedEvents(Object sender, EventArgs e)
		{
			// Refresh graph whenever a change is made to a curve's attributes.
			if (parentGraph != null)
			{
				parentGraph.Refresh();
			}
			/* If the modified curve is given a (new) non-empty label or if it
			 * had a non-empty label and the label has now been cleared, then
			 * clear and refresh the curve selector combo box. Otherwise, no
			 * need to manipulate the combo box. Placed within event handle
			 * method to allow for change to label after the form is closed
			 * and re-opened, or opened for another curve in the same
			 * control. */
			if (curveControl.Curve != null)
			{
				// An unlabelled curve that was never renamed already shows its fallback name, so
				// nothing needs rebuilding.
				if (String.IsNullOrEmpty(curveControl.Curve.Label) && (previousLabel == null))
				{ return; }
				// Rebuilds the list while keeping the same index. For example, typing the label
				// "Hi" on curve 2 replaces "Curve 2" with "Hi" at index 2.
				if ((curveSelectorComboBox.SelectedItem as string) != curveControl.Curve.Label)
				{
					// Set before the rebuild, because Items.Clear changes the selection and fires
					// the selection handler.
					suppressSelectionChangeCommittedEvents = true;
					previousLabel = curveControl.Curve.Label;
					int selectedIndex = curveSelectorComboBox.SelectedIndex;
					PopulateCurveSelectorCombobox();
					curveSelectorComboBox.SelectedIndex = selectedIndex;
				}
			}
		}

		protected void HandleSelectionChangeCommitted(Object sender, EventArgs e)
		{
			if (sender == curveSelectorComboBox)
			{
				if (curveList == null)
				{ return; }
				if (curveList.Count < curveSelectorComboBox.SelectedIndex)
				{ return; }
				if (suppressSelectionChangeCommittedEvents == true)
				{
					suppressSelectionChangeCommittedEvents = false;
					return;
				}
					// Loads the chosen curve into the editor and snapshots its properties for a
					// later discard.
					curveControl.Curve = curveList[curveSelectorComboBox.SelectedIndex];
					savedProperties = new CurveProperties(curveControl.Curve);
			}
		}

		#endregion

		protected void PopulateCurveSelectorCombobox()
		{
			curveSelectorComboBox.Items.Clear();
			if (curveList == null)
			{ return; }
			if (curveList.Count < 1)
			{ return; }
			for (int i = 0; i < curveList.Count; i++)
			{
				// The fallback name uses the list index, so each combo box index equals its
				// curve's index in the list.
				curveSelectorComboBox.Items.Add(
					String.IsNullOrEmpty(curveList[i].Label)
						? String.Format("Curve {0}", i)
						: curveList[i].Label);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{ components.Dispose(); }
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurveEditorForm));
			this.curveControl = new RennoVex.Controls.CurveEditorControl();
			this.label1 = new System.Windows.Forms.Label();
			this.curveSelectorComboBox = new System.Windows.Forms.ComboBox();
			this.discardChangesButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// curveControl
			// 
			this.curveControl.Curve = null;
			this.curveControl.Location = new System.Drawing.Point(3, 76);
			this.curveControl.Name = "curveControl";
			this.curveControl.Size = new System.Drawing.Size(191, 326);
			this.curveControl.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(83, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Selected curve";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// curveSelectorComboBox
			// 
			this.curveSelectorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.curveSelectorComboBox.FormattingEnabled = true;
			this.curveSelectorComboBox.Location = new System.Drawing.Point(84, 15);
			this.curveSelectorComboBox.Name = "curveSelectorComboBox";
			this.curveSelectorComboBox.Size = new System.Drawing.Size(101, 21);
			this.curveSelectorComboBox.TabIndex = 2;
			this.curveSelectorComboBox.SelectedIndexChanged += new System.EventHandler(this.HandleSelectionChangeCommitted);
			// 
			// discardChangesButton
			// 
			this.discardChangesButton.Location = new System.Drawing.Point(84, 47);
			this.discardChangesButton.Name = "discardChangesButton";
			this.discardChangesButton.Size = new System.Drawing.Size(101, 23);
			this.discardChangesButton.TabIndex = 3;
			this.discardChangesButton.Text = "Discard changes";
			this.discardChangesButton.UseVisualStyleBackColor = true;
			this.discardChangesButton.Click += new System.EventHandler(this.HandleButtonClickEvents);
			// 
			// CurveEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(197, 414);
			this.Controls.Add(this.discardChangesButton);
			this.Controls.Add(this.curveSelectorComboBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.curveControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "CurveEditor";
			this.Text = "Curve editor";
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private Button discardChangesButton;
		private CurveEditorControl curveControl;
		private ComboBox curveSelectorComboBox;
		private Label label1;

		#endregion
	}
}
