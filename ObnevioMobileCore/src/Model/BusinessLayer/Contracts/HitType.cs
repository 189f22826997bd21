namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Kind of search hit as the server reports it for a result entry.
    /// </summary>
    public enum HitType
    {
        None
    }
}
