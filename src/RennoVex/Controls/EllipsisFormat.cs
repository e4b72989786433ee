using System;

namespace RennoVex.Controls
{
    /// <summary>
    /// Specifies how text trimmed in a control is indicated to the user.
    /// </summary>
    [Flags]
    public enum EllipsisFormat
    {
        /// <summary>
        /// Aligns the text to use an ellipsis "..."
        /// to indicate to users that text extends beyond the end of the line.
        /// </summary>
        End = 1,

        /// <summary>
        /// Aligns the text to use an ellipsis "..."
        /// to indicate to users that text extends beyond the start of the line.
        /// </summary>
        Start = 2,

        /// <summary>
        /// Trims characters from the middle of the text
        /// replacing them with an ellipsis "...".
        /// </summary>
        Middle = Start | End,

        /// <summary>
        /// Causes the displayed text to be trimmed to the nearest character boundary,
        /// indicating that it has been trimmed using an ellipsis.
        /// </summary>
        Path = 4, 

        /// <summary>
        /// Word shares no bits with Start, End or Path, so it can be combined with them. None is 0,
        /// so HasFlag(None) is always true.
        /// </summary>
        Word = 8,

        /// <summary>
        /// No ellipsis. 
        /// </summary>
        None = 0x00
    }
}
