using System.Collections.Generic;
using System.Linq;
using Canis.json;
using solnerex.core.data.async;
using UnityEngine;

namespace solnerex.iap.store
{
	/// <summary>
	/// Provides the products of a store: for GOG, the static catalog the store behaviour hands in,
	/// with the store's commerce URL and anonymous claim token.
	/// </summary>
	public class DirusProductProvider : MonoBehaviour, IAsyncDataWithInput<IIAPStoreBehaviour>, IIAPProductProvider
	{
		public string StaticGOGCatalogData;

		private IIAPStoreBehaviour store;
		private List<IAPProduct> gogProducts = new List<IAPProduct>();

		public bool Initialized { get; private set; }

		public string CommerceURL => store.CommerceURL;

		public string AnonymousClaimToken => store.AnonymousClaimToken;

		public void Request(IIAPStoreBehaviour store)
		{
			this.store = store;
			gogProducts = StaticGOGCatalogData.Deserialize<List<IAPProduct>>() ?? new List<IAPProduct>();
			Initialized = true;
		}

		public IEnumerable<IAPProduct> GetProductsForInitialization(string storeName)
		{
			return storeName == IAPStoreModel.GOGSTORENAME ? gogProducts : Enumerable.Empty<IAPProduct>();
		}
	}
}
