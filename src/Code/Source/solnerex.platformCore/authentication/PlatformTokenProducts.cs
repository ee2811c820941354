using System.Collections.Generic;
using Canis.utils.ids;
using solnerex.core.iap;
using solnerex.core.platform.providers;

namespace solnerex.platformCore.authentication {
    // Reads the platform token: with no token it is missing and holds no products
    public class PlatformTokenProducts : ITokenParser
    {
        public string Principal => PlatformProvider.Token?.Principal;

        public string Token => PlatformProvider.TokenString;

        public bool IsMissingToken() => PlatformProvider.Token == null;

        public List<ArchetypeID> GetProducts() => PlatformProvider.Token?.Products ?? new List<ArchetypeID>();
    }
}
