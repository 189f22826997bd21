namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// A feature the server grants the user; the names are the ones the server lists in its feature
    /// array, parsed without case.
    /// </summary>
    public enum FeatureRight
    {
        Search,
        Import,
        Export,
        Print,
        Delete,
        Move
    }
}
