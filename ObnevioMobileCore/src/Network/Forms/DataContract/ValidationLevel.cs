namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Used to determine if validation should be performed during a form submission.
    /// </summary>
    public enum ValidationLevel : byte
    { 
        /// <summary>
        /// No field validation.
        /// </summary>
        NoValidation = 0,
        /// <summary>
        /// Field validation performed on user input only.
        /// </summary>
        ValidateUserInput = 1,
        /// <summary>
        /// Field validation performed on all fields.
        /// </summary>
        ValidateAll = 2,
    }
}
