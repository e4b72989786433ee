/*
 * Wraps a label docked on top and a text box filling the rest of a user control, and reports
 * confirmed edits through a single ValueChanged event. Both a plain Enter key press and the text
 * box losing focus go through OnValueChanged, so pressing Enter and then tabbing away notifies
 * subscribers twice for the same text.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Edaq530Tools
{
    /// <summary>
    /// A <c>LabelledTextBox</c> is a text box with a label above it,
    /// raising <c>ValueChanged</c> when editing is confirmed.
    /// </summary>
    [Obsolete("Deprecated in favour of a future implementation which inherits from a LabelledControl")]
    public class LabelledTextBox : UserControl
    {
        #region Private Instance Fields

        /// <summary>
        /// Backing delegate for ValueChanged; it stays null until a handler is added, which is why
        /// OnValueChanged tests it before calling.
        /// </summary>
        private EventHandler valueChanged;

        // Designer fields
        private IContainer components = null; 
        /// <summary>
        /// Created in InitializeComponent and exposed read-only through the TextBox and Label
        /// properties.
        /// </summary>
        private TextBox textBox;
        private Label label;

        #endregion

        #region Constructors

        /// <summary>
        /// <c>LabelledTextBox</c> constructor.
        /// </summary>
        public LabelledTextBox()
        {
            // Must run before the handlers are attached, because textBox is null until
            // InitializeComponent creates it.
            InitializeComponent();
            textBox.Leave += HandleLeaveEvents;
            textBox.PreviewKeyDown += HandlePreviewKeyDownEvents;
        }
        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Get a reference to the <c>Label</c>.
        /// </summary>
        [EditorBrowsable,
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Label Label { get { return label; } }

        /// <summary>
        /// Content serialization makes the designer write the inner text box's settings into the
        /// host's generated code instead of replacing the instance.
        /// </summary>
        [EditorBrowsable,
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TextBox TextBox { get { return textBox; } }

        #endregion

        #region Event Handlers
        /// <summary>
        /// PreviewKeyDown fires before the text box handles the key; comparing KeyData to
        /// Keys.Enter means Enter with Shift, Ctrl or Alt held does not match.
        /// </summary>
        public void HandlePreviewKeyDownEvents(object sender, PreviewKeyDownEventArgs e)
        {
            // The sender test keeps this public handler from firing if it is attached to some
            // other control.
            if (sender == textBox && e.KeyData == Keys.Enter)
            {
                OnValueChanged(new EventArgs());
            }
        }

        /// <summary>
        /// Handle the Leave <c>EventArgs</c> of the text box.
        /// </summary>
        public void HandleLeaveEvents(object sender, EventArgs e)
        {
			if (sender == textBox)
            {
                OnValueChanged(new EventArgs());
            }
		}
        #endregion

        #region Protected Instance Methods

        /// <summary>
        /// The sender passed on is this control, not the inner text box; subclasses can override to
        /// act before or instead of notifying.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (valueChanged != null)
            {
                valueChanged(this, e);
            }
        }

        #endregion

        #region Event Accessors
        /// <summary>
        /// ValueChanged <c>EventHandler</c>.
        /// </summary>
		[EditorBrowsable]
        public event EventHandler ValueChanged
		{
			// The explicit accessors forward straight to the private delegate field.
			add 
			{
				valueChanged += value;
			}
			remove
			{
				valueChanged -= value;
			}
		}
        #endregion

        #region Clean Up Any Resources Being Used

        /// <summary>
        /// Resources clean-up routine.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only a managed dispose releases components; base.Dispose still runs in both cases.
            if( disposing )
                if( components != null )
                    components.Dispose();

            base.Dispose( disposing );
        }
		#endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Dock = System.Windows.Forms.DockStyle.Top;
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(150, 20);
            this.label.TabIndex = 0;
            this.label.Text = "Label";
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 20);
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(150, 20);
            this.textBox.TabIndex = 1;
            // 
            // NumericControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.label);
            this.Name = "NumericControl";
            this.Size = new System.Drawing.Size(150, 40);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion 
	}
}
