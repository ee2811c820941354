using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gog;
using solnerex.core.commands;

namespace solnerex.iap.store
{
	public class GoGProductOwnershipCommand : GetProductOwnershipCommand
	{
		public GoGProductOwnershipCommand(IAPStoreModel storeModel, Action<HashSet<IAPProduct>> onOwnedProducts, Action<string> onFailed)
			: base(storeModel, onOwnedProducts, onFailed)
		{
		}

		protected override string contentType => "application/json";

		protected override IEnumerator initMetadata()
		{
			yield break;
		}

		// the player: the platform token, else the anonymous claim token
		protected override object getBodyData()
		{
			return new Dictionary<string, string> { { "player", storeModel.PlatformToken ?? storeModel.ProductProvider.AnonymousClaimToken } };
		}

		// claims again the owned products, with those the GOG store says were paid
		protected override void resubmitClaim()
		{
			var products = storeModel.Catalog.Values.Where(p => ownedProducts.Contains(p) || GogStore.IsPaid(p.ProductID)).ToList();
			if (products.Count > 0)
			{
				CommandUtil.Execute(storeModel.GetSubmitClaimCommand(onClaimSuccessWithArchIds, onClaimFailure,
					products.Select(p => p.ArchetypeID).ToList(), products.Select(p => p.ProductID).ToArray()));
			}
		}
	}
}
