/*
 * Starts a purchase by product id and returns a failable command. It also exposes the client, the
 * commerce URL and the claim token.
 */
using solnerex.core.commands;

namespace solnerex.iap.store
{
    
    public interface IIAPStoreBehaviour
    {
        string Client { get; }
        string CommerceURL { get; }
        string AnonymousClaimToken { get; }
        IFailable Purchase(string id);

    }
}
