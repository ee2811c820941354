using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Canis.json;
using Canis.utils.ids;
using Gog;
using iap.claims;
using solnerex.core.commands;
using solnerex.core.platform.authentication;
using solnerex.core.platform.providers;
using solnerex.core.Unity.SOLNEREX;
using solnerex.iap.store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the Shop example's scene against the commerce stand-in, with a data folder of its own.
public class ShopTests : IDisposable
{
	private const string Soundtrack = "1207665503", Artbook = "1207665504", Founders = "1207665505";
	private readonly ShopScene scene = new ShopScene();
	private readonly string data = Directory.CreateTempSubdirectory().FullName;
	private readonly Dictionary<string, IAPProduct> catalog =
		Resources.Load<TextAsset>("gog_catalog").text.Deserialize<List<IAPProduct>>().ToDictionary(p => p.ProductID);
	private readonly List<string> initializationFailures = new List<string>();
	private bool failed;

	public ShopTests()
	{
		Application.persistentDataPath = data;
		GogStore.Reset();
		PlatformProvider.Token = null;
		SOLNEREXApplication.NetworkAvailable = true;
		IAPStoreModel.OnModelInitializedFailed += initializationFailures.Add;
	}

	public void Dispose()
	{
		IAPStoreModel.OnModelInitializedFailed -= initializationFailures.Add;
		scene.Dispose();
	}

	private IEnumerator failCallback()
	{
		failed = true;
		yield break;
	}

	private OfflineProductStorage cache => File.ReadAllText(data + "/ownership.json").Deserialize<OfflineProductStorage>();

	private string[] cachedIds => File.Exists(data + "/ownership.json") ? cache.OwnedProducts.Select(p => p.ProductID).ToArray() : new string[0];

	private void writeCache(int daysAgo, params string[] productIds) =>
		new WriteOwnedProductsCommand(productIds.Select(id => catalog[id]).ToHashSet(), DateTimeOffset.Now.AddDays(-daysAgo).ToUnixTimeSeconds()).Execute();

	private static PlatformToken token(params string[] archetypeIds) =>
		new PlatformToken("gog", "player-token", archetypeIds.Select(id => new ArchetypeID(id)).ToList());

	private bool owns(string productId) => scene.Store.UserOwnsProduct(productId);

	[Fact]
	public void StartLoadsTheCatalogAndShowsARowPerProduct()
	{
		Assert.True(scene.Start());

		Assert.True(scene.Model.Initialized);
		Assert.Equal(new[] { Soundtrack, Artbook, Founders }, scene.Store.Data.Keys);
		Assert.Equal("Original Soundtrack | The game's music, 24 tracks. | $4.99 | button on | content soundtrack_cover", scene.Rows[Soundtrack].ToString());
		Assert.Equal("Digital Artbook | Concept art and sketches. | 2,99 € | button on", scene.Rows[Artbook].ToString());

		scene.Rows[Soundtrack].Renderer.enabled = false;
		scene.Rows[Soundtrack].Renderer.enabled = true;
		Frames.Run();
		Assert.Equal("Original Soundtrack | The game's music, 24 tracks. | $4.99 | button on | content soundtrack_cover", scene.Rows[Soundtrack].ToString());
	}

	[Fact]
	public void PaidPurchaseIsClaimedFulfilledCachedAndShownPurchased()
	{
		scene.Start();
		GogStore.PayPurchases = true;

		scene.Click(Soundtrack, failCallback());

		Assert.False(failed);
		Assert.Equal(IAPProductStatus.PurchaseSucceeded, scene.Model.History.Single().Status);
		Assert.Equal("Original Soundtrack | The game's music, 24 tracks. | Purchased | button off | content soundtrack_cover", scene.Rows[Soundtrack].ToString());
		Assert.Equal(new[] { Soundtrack }, scene.Commerce.Claims.Single());
		Assert.True(Frames.RunUntil(() => cachedIds.Contains(Soundtrack)));
		Assert.Empty(File.ReadAllText(data + "/pending_claims.json").Deserialize<PendingClaims>().Claims);
		Assert.True(owns(Soundtrack));
		Assert.True(scene.Store.UserOwnsProduct(new ArchetypeID("dlc.soundtrack")));
	}

	[Fact]
	public void UnpaidPurchaseIsCancelledAndRunsTheFailCallback()
	{
		scene.Start();

		scene.Click(Soundtrack, failCallback());

		Assert.True(failed);
		Assert.Equal(IAPProductStatus.PurchaseCancelled, scene.Model.History.Single().Status);
		Assert.False(owns(Soundtrack));
		Assert.Empty(scene.Commerce.Claims);
		Assert.Equal("$4.99", scene.Rows[Soundtrack].Price.text);
	}

	[Fact]
	public void NoPurchaseCommandForAnUnknownUnpurchaseableOrBusyProduct()
	{
		scene.Start();
		GogStore.PayPurchases = true;

		Assert.Null(scene.Store.Purchase("999"));
		Assert.Null(scene.Store.Purchase(Founders));
		((IEnumerator)scene.Store.Purchase(Soundtrack)).Execute();
		Assert.Null(scene.Store.Purchase(Artbook));
		Assert.True(Frames.RunUntil(() => !scene.Model.PurchaseInProgress));
		Assert.NotNull(scene.Store.Purchase(Artbook));
	}

	[Fact]
	public void DisconnectUninitializesAndDestroysTheModelSoPurchaseGivesNothing()
	{
		scene.Start();
		var model = scene.Model;

		scene.Session.Disconnect();

		Assert.False(model.Initialized);
		Assert.False(model);
		Assert.Null(scene.Store.Purchase(Soundtrack));
	}

	[Fact]
	public void TokenProductsAreOwnedShownAndCached()
	{
		PlatformProvider.Token = token("dlc.artbook");

		scene.Start();

		Assert.True(owns(Artbook));
		Assert.False(owns(Soundtrack));
		Assert.Equal(Artbook, scene.Store.GetProduct(new ArchetypeID("dlc.artbook")).ProductID);
		Assert.Equal("Digital Artbook | Concept art and sketches. | Purchased | button off", scene.Rows[Artbook].ToString());
		Assert.Equal(new[] { Artbook }, cachedIds);
	}

	[Fact]
	public void ATokenArrivingAfterStartRefreshesOwnership()
	{
		scene.Start();
		Assert.False(owns(Artbook));

		PlatformProvider.Token = token("dlc.artbook");

		Assert.True(Frames.RunUntil(() => owns(Artbook)));
	}

	[Fact]
	public void OfflineTheCacheIsTrustedForThreeDaysKeepingItsVerifiedTime()
	{
		writeCache(2, Soundtrack);
		var verified = cache.LastVerified;
		SOLNEREXApplication.NetworkAvailable = false;

		scene.Start();

		Assert.True(owns(Soundtrack));
		Assert.Empty(initializationFailures);
		Assert.Equal(verified, cache.LastVerified);
	}

	[Fact]
	public void OfflinePastThreeDaysVerificationFailsAndWhatGogSoldIsClaimedAgain()
	{
		writeCache(4, Soundtrack, Artbook);
		GogStore.PayPurchases = true;
		GogStore.Purchase(Soundtrack);
		SOLNEREXApplication.NetworkAvailable = false;

		scene.Start();

		Assert.Equal(new[] { "store.dlc.verificationFailed" }, initializationFailures);
		Assert.True(Frames.RunUntil(() => owns(Soundtrack)));
		Assert.Equal(new[] { Soundtrack }, scene.Commerce.Claims.Single());
		Assert.False(owns(Artbook));
	}

	[Fact]
	public void RestoreRechecksOwnershipAndTheEndpointAnswersWhatThePlayerClaimed()
	{
		scene.Start();
		GogStore.PayPurchases = true;
		scene.Click(Artbook, failCallback());
		Assert.True(Frames.RunUntil(() => cachedIds.Contains(Artbook)));
		writeCache(0, Soundtrack);

		var restore = (IAPRestorePurchasesCommand)scene.Store.RestorePurchases();
		ShopScene.Run(restore);

		Assert.Equal(ErrorInfo.NONE, restore.Status());
		Assert.Equal(new[] { Soundtrack }, restore.purchases.Select(p => p.ProductID));
		Assert.True(Frames.RunUntil(() => owns(Artbook) && !owns(Soundtrack)));
	}

	[Fact]
	public void TokenAndCacheDisagreeingMakeANewClaimWhoseDenialRemovesTheProductsAndRewritesTheCache()
	{
		PlatformProvider.Token = token("dlc.soundtrack");
		writeCache(0, Artbook);

		scene.Start();

		Assert.True(Frames.RunUntil(() => scene.Commerce.Claims.Count == 1));
		Assert.Equal(new[] { Soundtrack, Artbook }, scene.Commerce.Claims.Single().OrderBy(id => id));
		Assert.True(Frames.RunUntil(() => !owns(Artbook) && cachedIds.Length == 0));
	}

	[Fact]
	public void APendingClaimIsAskedForAtStartAndItsProductOwnedOnceFulfilled()
	{
		GogStore.PayPurchases = true;
		GogStore.Purchase(Artbook);
		ClaimResponse claim = null;
		ShopScene.Run(new SubmitClaimCommand(new ClaimConfig(Artbook)
		{
			AuthTokenType = "gog", AuthToken = "player-token", Environment = ClaimUrlHelper.getClaimEnvironment("production"),
			OnClaimSuccess = response => claim = response
		}));
		new AddPendingClaim(claim.Id, new List<ArchetypeID> { new ArchetypeID("dlc.artbook") }).Execute();

		scene.Start();

		Assert.True(Frames.RunUntil(() => cachedIds.Contains(Artbook)));
		Assert.True(owns(Artbook));
		Assert.Empty(File.ReadAllText(data + "/pending_claims.json").Deserialize<PendingClaims>().Claims);
	}

	[Fact]
	public void CatalogRefreshesAndALocalProductIsForceFulfilledThenRemoved()
	{
		scene.Start();
		var model = scene.Model;

		ShopScene.Run(model.RefreshProductCatalog());
		Assert.True(model.CatalogAvailable);
		Assert.Equal(3, model.Catalog.Count);

		model.ForceFulfillLocalProduct(model.Catalog[Founders]);
		Assert.True(owns(Founders));
		Assert.Equal(new[] { Founders }, cachedIds);

		model.RemoveProduct(Founders);
		Assert.False(owns(Founders));
		Assert.Empty(cachedIds);
	}

	[Fact]
	public void LogErrorWritesAClientErrorToAnInitializedSessionOnly()
	{
		scene.Start();
		var model = scene.Model;
		var log = new StringWriter();
		var stderr = Console.Error;
		Console.SetError(log);
		try
		{
			model.LogError("first");
			scene.Session.Disconnect();
			model.LogError("second");
		}
		finally
		{
			Console.SetError(stderr);
		}

		var written = log.ToString().Split('\n').Where(line => line.StartsWith("[session]")).ToList();
		Assert.Single(written);
		Assert.Contains("\"label\":\"ClientIAPException_gog\"", written[0]);
		Assert.Contains("first", written[0]);
	}

	[Fact]
	public void PriceTextComesFromTheFormattedPriceElseTheCulture()
	{
		var product = new IAPProduct("p") { Price = 4.5f };
		try
		{
			Assert.Equal("$4.50", product.PriceString);
			IAPProduct.CountryCode = "FR";
			IAPProduct.CultureCode = "fr";
			Assert.Equal(4.5f.ToString("c", new CultureInfo("fr-FR")), product.PriceString);
			product.FormattedPrice = "4,49 €";
			Assert.Equal("4,49 €", product.PriceString);
		}
		finally
		{
			IAPProduct.CountryCode = "US";
			IAPProduct.CultureCode = "en";
		}
		Assert.Equal(new IAPProduct("a") { ArchetypeID = new ArchetypeID("x") }, new IAPProduct("b") { ArchetypeID = new ArchetypeID("x") });
	}

	private class ValidatedAtOnce : ValidateIAPCommand
	{
		public ValidatedAtOnce() : base(null, null) {}
		protected override void requestValidation() => status = IAPValidationStatus.Valid;
	}

	[Fact]
	public void ValidationWaitsWhileValidatingUntilAStatusOrInterrupt()
	{
		var validating = new ValidateIAPCommand(null, null);
		var done = false;
		validating.Then(() => done = true).Execute();
		Frames.Run();
		Assert.False(done);

		validating.Interrupt();
		Frames.Run();
		Assert.True(done);

		var validated = false;
		new ValidatedAtOnce().Then(() => validated = true).Execute();
		Assert.True(validated);
	}
}
