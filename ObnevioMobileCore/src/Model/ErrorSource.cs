namespace Obnevio.Mobile.Core.Model
{
    /// <summary>
    /// Where an error came from; App unless a service reported it.
    /// </summary>
    public enum ErrorSource
    {
        App,
        AddOn,
        Forms,
        LAUTHSERV
    }
}
