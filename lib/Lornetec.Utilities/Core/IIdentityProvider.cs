namespace Lornetec.Utilities.Core
{
    /// <summary>
    /// Gives the identifiers of this machine and user that an activation is bound to.
    /// </summary>
    public interface IIdentityProvider
    {
        string GetIdentifiers(string productId);
    }
}
