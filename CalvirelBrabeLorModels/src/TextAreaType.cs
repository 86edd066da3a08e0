namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Represents static text area type
    /// </summary>
    public enum TextAreaType
    {
        /// <summary>
        /// Title is the first member, so a TextArea whose Type was never set reads as Title, not
        /// Unknown.
        /// </summary>
        Title,
        Director,
        Unknown        
    }
}
