namespace RennoVex.Core
{
    /// <summary>Represents an object with serializable font information.</summary>
    public class FontInfo
    {
        /// <summary>
        /// Only the name, style and size are kept, so other Font settings such as the unit or the
        /// character set are not carried through the casts.
        /// </summary>
        protected string name;
        protected System.Drawing.FontStyle style;
        protected float size;

        /// <summary>Initializes a new instance of FontInfo with given name, style and size.</summary>
        /// <param name="name">Font name</param>
        /// <param name="style">Font style</param>
        /// <param name="size">Font size</param>
        public FontInfo(string name, System.Drawing.FontStyle style, float size)
        {
            // No check is made here, so a null name or a non-positive size is only rejected when
            // the value is cast to Font.
            this.name = name;
            this.style = style;
            this.size = size;
        }
        /// <summary>Initializes a new instance of FontInfo with given name and size.</summary>
        /// <param name="name">Font name.</param>
        /// <param name="size">Font size.</param>
        public FontInfo(string name, float size) : this(name, System.Drawing.FontStyle.Regular, size) { }
        /// <summary>Initializes a new instance of FontInfo with given name.</summary>
        /// <param name="name">Font name.</param>
        public FontInfo(string name) : this(name, System.Drawing.FontStyle.Regular, 12f) { }
        /// <summary>Gets or sets the font face name.</summary>
        public string Name { get { return this.name; } set { this.name = value; } }
        /// <summary>Gets or sets the font style.</summary>
        public System.Drawing.FontStyle Style { get { return this.style; } set { this.style = value; } }
        /// <summary>Gets or sets the font size.</summary>
        public float Size { get { return this.size; } set { this.size = value; } }
        /// <summary>Casts a given Font to FontInfo.</summary>
        /// <param name="font">Font to cast.</param>
        /// <returns>Returns an equivalent new FontInfo.</returns>
        public static explicit operator FontInfo(System.Drawing.Font font)
        {
            // Size is taken in the font's own unit, but the reverse cast builds the Font in
            // points. A font measured in another unit therefore does not keep its size on a round
            // trip.
            return new FontInfo(font.FontFamily.Name, font.Style, font.Size);
        }
        /// <summary>Casts a given FontInfo to Font.</summary>
        /// <param name="fontInfo">FontInfo object to cast.</param>
        /// <returns>Returns an equivalent new Font.</returns>
        public static explicit operator System.Drawing.Font(FontInfo fontInfo)
        {
            // Each cast returns a new Font, which the caller owns and must dispose.
            return new System.Drawing.Font(fontInfo.Name, fontInfo.Size, fontInfo.Style);
        }
    }
}
