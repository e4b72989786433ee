/*
 * Shows an AxisEditorControl in a fixed tool window and forwards its Axis property to that
 * control. Each time the control raises Updated, the form refreshes ParentGraph so axis edits are
 * redrawn; nothing is refreshed while no axis is loaded or no parent graph is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVex.Controls
{
	public class AxisEditorForm : Form
	{
		/// <summary>
		/// Graph redrawn after each edit; it may stay null, in which case edits change only the
		/// axis.
		/// </summary>
		protected NoiseGraph parentGraph;
		private IContainer components;
		private AxisEditorControl axisEditorControl;

		public AxisEditorForm()
		{
			InitializeComponent();

			axisEditorControl.Updated += new EventHandler(HandleAxisEditorUpdatedEvents);
		}

		public NoiseGraph ParentGraph
		{
			get { return parentGraph; }
			set { parentGraph = value; }
		}

		public Axis Axis
		{
			get { return axisEditorControl.Axis; }
			set { axisEditorControl.Axis = value; }
		}

		protected void HandleAxisEditorUpdatedEvents(object sender, EventArgs e)
		{
			if (axisEditorControl.Axis == null)
			{
				return;
			}

			if (parentGraph == null)
			{
				return;
			}

			parentGraph.Refresh();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisEditorForm));
			this.axisEditorControl = new RennoVex.Controls.AxisEditorControl();
			this.SuspendLayout();
			// 
			// axisEditorControl
			// 
			this.axisEditorControl.Axis = null;
			this.axisEditorControl.Location = new System.Drawing.Point(0, 3);
			this.axisEditorControl.Name = "axisEditorControl";
			this.axisEditorControl.Size = new System.Drawing.Size(184, 340);
			this.axisEditorControl.TabIndex = 0;
			// 
			// AxisEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(187, 345);
			this.Controls.Add(this.axisEditorControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AxisEditorForm";
			this.Text = "Axis Editor";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
