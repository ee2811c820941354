// Starts the shop: shows the catalog's rows, clicks purchase for each product id given, then restores purchases.
// Usage: dotnet run --project examples/Shop -- [product id ...]
using System;
using System.Collections;
using System.Linq;
using Canis;
using solnerex.core.commands;
using solnerex.iap.store;

using var scene = new ShopScene();
if (!scene.Start())
{
	Console.WriteLine("The store did not initialize.");
	return 1;
}
foreach (var row in scene.Rows.Values)
{
	Console.WriteLine(row);
}

foreach (var id in args)
{
	if (scene.Rows.TryGetValue(id, out var row))
	{
		scene.Click(id, failure(id));
		Console.WriteLine(row);
	}
	else
	{
		var command = scene.Store.Purchase(id);
		ShopScene.Run(command?.OrElse(failure(id)) ?? failure(id));
	}
}

var restore = (IAPRestorePurchasesCommand)scene.Store.RestorePurchases();
ShopScene.Run(restore);
Console.WriteLine($"Restored purchases: {(restore.purchases.Count == 0 ? "none" : restore.purchases.Select(p => p.ProductID).JoinString())}");
return 0;

IEnumerator failure(string id)
{
	var attempt = scene.Model.History.LastOrDefault(p => p.ProductID == id);
	Console.WriteLine($"Purchase of {id} failed: {attempt?.Status.ToString() ?? "no purchase command"}");
	yield break;
}
