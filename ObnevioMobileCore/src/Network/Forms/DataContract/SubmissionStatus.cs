namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Status of the form submission.
    /// </summary>
    public enum SubmissionStatus : byte
    {
        /// <summary>
        /// Submission status unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Form has been initiated and has pending updates.
        /// </summary>
        Draft = 1,
        /// <summary>
        /// Form has been completed, submitted and no updates allowed.
        /// </summary>
        Submitted = 2,
        /// <summary>
        /// Form has been archived and no updates allowed.
        /// </summary>
        Archived = 3
    }
}
