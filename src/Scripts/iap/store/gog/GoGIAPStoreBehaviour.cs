using UnityEngine;

namespace solnerex.iap.store
{
	public class GoGIAPStoreBehaviour : IAPStoreBehaviour
	{
		[SerializeField] private string commerceURL;
		[SerializeField] private string anonymousClaimToken;

		public override string AnonymousClaimToken => anonymousClaimToken;

		protected override string getCommerceURL() => commerceURL;

		protected override string StaticGoGCatalogData => Resources.Load<TextAsset>("gog_catalog").text;

		protected override void initializedFailed(string error)
		{
			Debug.LogWarning("[GoGIAPStoreBehaviour] store initialization failed: " + error);
		}
	}
}
