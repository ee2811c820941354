/*
 * Placeholder store model that reports the store as unavailable. Pre-initialization only sets the
 * store name to the stub name, and the catalog is left empty. Purchase and owned-product requests
 * throw NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace solnerex.iap.store
{
	class StubIAPStoreModel : IAPStoreModel
	{
		protected override IEnumerator purchase(IAPProduct product)
		{
			throw new NotImplementedException();
		}

		protected override IEnumerator preInitialize()
		{
			storeName = STUBSTORENAME;
			yield break;
		}

		protected override IEnumerator populateCatalog()
		{
			yield break;
		}

		protected override GetProductOwnershipCommand getOwnedProductsCommand(Action<HashSet<IAPProduct>> onOwnedProducts, Action<string> onFailed)
		{
			throw new NotImplementedException();
		}

		protected override void uninitialize() {}
		
		public override bool IsStoreAvailable => false;
	}
}
