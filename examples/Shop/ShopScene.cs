// Unity's part of the shop and no more: the scene's objects with their serialized fields, and the clicks.
// It starts the commerce stand-in and points the store's settings at it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Commerce;
using iap.claims;
using solnerex.core.commands;
using solnerex.core.platform.providers;
using solnerex.core.prefabs.implementations.byflavor;
using solnerex.core.session;
using solnerex.iap.store;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using zen.src.preferences;

public class ShopRow
{
	public IAPProductRenderer Renderer;
	public TMP_Text Title, Description, Price;
	public Button Button;
	public Transform Content;
	public bool PurchaseFinished;

	public override string ToString() =>
		$"{Title.text} | {Description.text} | {Price.text} | button {(Button.interactable ? "on" : "off")}" +
		(Content.childCount > 0 ? " | content " + string.Join(", ", Enumerable.Range(0, Content.childCount).Select(i => Content.GetChild(i).gameObject.name)) : "");
}

public class ShopScene : IDisposable
{
	public readonly CommerceService Commerce;
	public readonly Dictionary<string, ShopRow> Rows = new Dictionary<string, ShopRow>();
	public SessionProvider Session;
	public GoGIAPStoreBehaviour Store;
	private GameObject shop;

	public ShopScene()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Commerce = new CommerceService(port);
		ClaimUrlHelper.ClaimURLs[(string)Prefs.Environment] = Commerce.URL + "claims";
	}

	public IAPStoreModel Model => solnerex.core.Finder.TryFind<IAPStoreModel>();

	// loads the scene and runs frames until the store is initialized, then shows a row per catalog product
	public bool Start()
	{
		new GameObject("Platform").AddComponent<PlatformProvider>();
		Session = new GameObject("Session").AddComponent<SessionProvider>();
		var store = new GameObject("Store");
		store.AddComponent<GoGIAPStoreFactory>();
		Store = store.AddComponent<GoGIAPStoreBehaviour>();
		set(Store, "client", "shop");
		set(Store, "commerceURL", Commerce.URL);
		set(Store, "anonymousClaimToken", "shop-anonymous-claims");
		shop = new GameObject("Shop");
		shop.AddComponent<PrefabByFlavorLoader>();

		if (!Frames.RunUntil(() => Store.Initialized)) return false;
		foreach (var product in Store.Data.Values)
		{
			Rows[product.ProductID] = addRow(product);
		}
		Frames.Run();
		return true;
	}

	public void Click(string productId, IEnumerator failCallback)
	{
		var row = Rows[productId];
		row.PurchaseFinished = false;
		row.Renderer.TryPurchase(failCallback);
		Frames.RunUntil(() => row.PurchaseFinished);
	}

	public static void Run(IEnumerator command)
	{
		var done = false;
		command.Then(() => done = true).Execute();
		Frames.RunUntil(() => done);
	}

	private ShopRow addRow(IAPProduct product)
	{
		var gameObject = new GameObject(product.ProductID);
		gameObject.transform.parent = shop.transform;
		gameObject.AddComponent<IAPProductDataComponent>().product = product;
		var row = new ShopRow
		{
			Renderer = gameObject.AddComponent<IAPProductRenderer>(),
			Title = child<TMP_Text>(gameObject, "Title"),
			Description = child<TMP_Text>(gameObject, "Description"),
			Price = child<TMP_Text>(gameObject, "Price"),
			Button = child<Button>(gameObject, "Purchase"),
			Content = new GameObject("Content").transform
		};
		row.Content.parent = gameObject.transform;
		var finished = new UnityEvent();
		finished.AddListener(() => row.PurchaseFinished = true);
		set(row.Renderer, "titleText", row.Title);
		set(row.Renderer, "descriptionText", row.Description);
		set(row.Renderer, "priceText", row.Price);
		set(row.Renderer, "purchaseButton", row.Button);
		set(row.Renderer, "contentAnchor", row.Content.gameObject);
		set(row.Renderer, "purchaseFinishedEvents", finished);
		return row;
	}

	private static T child<T>(GameObject parent, string name) where T : Component, new()
	{
		var gameObject = new GameObject(name);
		gameObject.transform.parent = parent.transform;
		return gameObject.AddComponent<T>();
	}

	// what a scene file does for a serialized field
	private static void set(object component, string field, object value)
	{
		for (var type = component.GetType(); type != null; type = type.BaseType)
		{
			var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null)
			{
				info.SetValue(component, value);
				return;
			}
		}
		throw new MissingFieldException(component.GetType().Name, field);
	}

	public void Dispose()
	{
		Frames.Reset();
		Commerce.Dispose();
	}
}
