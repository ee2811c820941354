/*
 * Reads a token into its principal, the raw token text and the product archetype IDs it lists. It
 * also reports when no token is present.
 */
using System.Collections.Generic;
using Canis.utils.ids;

namespace solnerex.core.iap {
    public interface ITokenParser
    {
        string Principal { get; }
        string Token { get; }
        bool IsMissingToken();
        List<ArchetypeID> GetProducts();
    }
}
