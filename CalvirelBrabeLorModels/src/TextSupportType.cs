namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Represents the text support type of the literal
    /// </summary>
    public enum TextSupportType
    {
        /// <summary>
        /// No text support
        /// </summary>
        NotSupported,

        /// <summary>
        /// The text is set for the whole literal
        /// </summary>
        TextInBlock,

        /// <summary>
        /// The ability to select a font color, etc. per letter.
        /// </summary>
        FreeText        
    }

}
