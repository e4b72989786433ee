/*
 * A button that edits a font through its own FontDialog. AttachFont keeps the given font as the
 * saved one and puts a clone in the dialog as the working one. Each click opens the dialog: OK
 * takes the dialog's font, and any other result falls back to the saved font. In both cases the
 * caption is refreshed and Accepted is raised.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RennoVex.Controls
{
	public class FontButton : Button
	{
		#region Declarations
		
		protected Font actualFont;
		protected Font savedFont;
		protected FontDialog fontDialogue;
		
		public event System.EventHandler Accepted;
		#endregion
		#region Constructors
		
		public FontButton ()
		{
			fontDialogue = new FontDialog();
			fontDialogue.ShowApply = true;
			fontDialogue.ShowColor = false;
		}
		#endregion
		#region Properties
		
		public FontDialog FontDialogue {
			get { return fontDialogue; }
		}
		
		public Font ActualFont {
			get { return actualFont; }
		}
		
		public Font SavedFont {
			get { return savedFont; }
		}
		#endregion
		#region Methods
		
		public void AttachFont(Font font)
		{
			savedFont = font;
			actualFont = font.Clone() as Font;
			fontDialogue.Font = actualFont;
			this.Text = GetFontText(font);
		}
		
		/// <summary>
		/// Builds the caption from the font's name, style and point size, so a bold italic 10-point
		/// Arial gives "Arial | Bold-italic | 10". Underline and strikeout are not reflected.
		/// </summary>
		public string GetFontText(Font font)
		{
			string type;
			
			if (font.Bold) {
				type = "Bold";
				if (font.Italic) {
					type += "-italic";
				}
			}
			else if (font.Italic) {
				type = "Italic";
			}
			else {
				type = "Roman";
			}
			
			return string.Format("{0} | {1} | {2}", font.Name, type, font.SizeInPoints);
		}
		
		protected virtual void OnAccepted(System.EventArgs e)
		{
			if (Accepted != null) {
				Accepted(this, e);
			}
		}
		#endregion
		
		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick(e);
			if (fontDialogue.ShowDialog() == DialogResult.OK) {
				actualFont = fontDialogue.Font;
				this.Text = GetFontText(actualFont);
				OnAccepted(new System.EventArgs());
				return;
			}
			// This path formats savedFont, so it depends on AttachFont having run before the first
			// click.
			actualFont = savedFont;
			this.Text = GetFontText(actualFont);
			OnAccepted(new System.EventArgs());
			return;
		}
	}
}
