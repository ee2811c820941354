using System.Collections.Generic;
using UnityEngine;

namespace solnerex.iap.store
{
	public class GoGIAPStoreFactory : IAPStoreFactory
	{
		private void Awake()
		{
			// when the scene gives no store model, GOG's serves the desktop platforms
			if (platformStoreModels.Count == 0)
			{
				platformStoreModels.Add(new PlatformStoreModel
				{
					Platforms = new List<RuntimePlatform> { RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXPlayer, RuntimePlatform.LinuxPlayer },
					StoreModel = gameObject.AddComponent<GoGIAPStoreModel>(),
					Tag = "GOG"
				});
			}
		}

		protected override IIAPProductProvider getProductProvider() => GetComponent<DirusProductProvider>();

		protected override void configureGooglePlayStoreModel(IAPStoreModel storeModel) {}

		protected override void configureSteamStoreModel(IAPStoreModel storeModel) {}

		protected override void configureGoGStoreModel(IAPStoreModel storeModel) {}
	}
}
