namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Kind of search hit as the app shows it for a result entry.
    /// </summary>
    public enum MobileHitType
    {
        None
    }
}
