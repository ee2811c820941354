using System;
using System.Collections;
using System.Collections.Generic;
using Gog;

namespace solnerex.iap.store
{
	public class GoGIAPStoreModel : IAPStoreModel
	{
		public override bool IsStoreAvailable => Initialized && CatalogAvailable;

		protected override IEnumerator preInitialize()
		{
			storeName = GOGSTORENAME;
			yield break;
		}

		protected override IEnumerator populateCatalog()
		{
			foreach (var product in productProvider.GetProductsForInitialization(storeName))
			{
				AddToCatalog(product);
			}
			yield break;
		}

		protected override GetProductOwnershipCommand getOwnedProductsCommand(Action<HashSet<IAPProduct>> onOwnedProducts, Action<string> onFailed)
		{
			return new GoGProductOwnershipCommand(this, onOwnedProducts, onFailed);
		}

		/// <summary>
		/// Buys the product in the GOG store, then claims it: the claim's success adds it to the unfulfilled products.
		/// </summary>
		protected override IEnumerator purchase(IAPProduct product)
		{
			if (!GogStore.Purchase(product.ProductID))
			{
				product.Status = IAPProductStatus.PurchaseCancelled;
				yield break;
			}

			string claimError = null;
			yield return GetSubmitClaimCommand((response, archetypeID) => AddToUnfulfilledProducts(response.Id, archetypeID),
				error => claimError = error, product.ArchetypeID, product.ProductID);

			if (claimError != null)
			{
				LogError(claimError);
				product.FailReason = claimError;
			}
			product.Status = claimError == null ? IAPProductStatus.PurchaseSucceeded : IAPProductStatus.PurchaseFailed;
		}

		public override IAPRestorePurchasesCommand GetRestorePurchaseCommand()
		{
			return new GoGRestorePurchasesCommand(this);
		}

		protected override void uninitialize()
		{
			Initialized = false;
		}

		/// <summary>
		/// Runs the ownership check again and lists what is owned.
		/// </summary>
		private class GoGRestorePurchasesCommand : IAPRestorePurchasesCommand
		{
			private readonly IAPStoreModel model;

			public GoGRestorePurchasesCommand(IAPStoreModel model)
			{
				this.model = model;
			}

			protected override IEnumerator execute()
			{
				yield return model.RefreshOwnedProducts();
				purchases.AddRange(model.OwnedProducts);
				purchasesRestored = true;
			}
		}
	}
}
