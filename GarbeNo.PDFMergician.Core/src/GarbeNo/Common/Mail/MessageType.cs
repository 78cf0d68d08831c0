namespace GarbeNo.Common.Mail
{
    /// <summary>
    /// The format of the email message
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Text has the implicit value 0, so an unset MessageType is Text.
        /// </summary>
        Text,
        HTML
    }
 }
