/*
 * Supplies the products a store model loads for a given store name. It also gives the commerce URL
 * and anonymous claim token, and reports whether it is ready.
 */
using System.Collections;
using System.Collections.Generic;

namespace solnerex.iap.store
{
	// provide products for IAPStoreModel
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
	public interface IIAPProductProvider
	{
		string CommerceURL { get; }
		string AnonymousClaimToken { get; }
		bool Initialized { get;  }
		
		IEnumerable<IAPProduct> GetProductsForInitialization(string storeName);
	}
}
