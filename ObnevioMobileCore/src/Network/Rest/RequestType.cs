namespace Obnevio.Mobile.Core.Network.Rest
{
    /// <summary>
    /// The values are non-sequential and must not be renumbered. Genernal is 8 while the others are
    /// 1, 2 and 5, so the default value 0 matches no member.
    /// </summary>
    public enum RequestType
    {
        Genernal = 8,
        Download = 1,
        Upload = 2,
        DownloadResponseBody = 5,
        /// <summary>
        /// Flag: the platform client may write the reply straight to a file in the background.
        /// </summary>
        BackgroundToFile = 16,
        /// <summary>
        /// Flag: the platform client writes the reply straight to a file while the app waits.
        /// </summary>
        ForegroundToFile = 32,
    }
}
