using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Canis.json;
using solnerex.core.commands;
using UnityEngine;

namespace solnerex.iap.store
{
	/// <summary>
	/// Writes the ownership cache: the given products, or the given product added to what is stored.
	/// A lastVerified of 0 means now, in unix seconds.
	/// </summary>
	public class WriteOwnedProductsCommand : Command
	{
		private readonly HashSet<IAPProduct> products;
		private readonly IAPProduct product;
		private readonly long lastVerified;

		public WriteOwnedProductsCommand(HashSet<IAPProduct> products, long lastVerified = 0)
		{
			this.products = products;
			this.lastVerified = lastVerified;
		}

		public WriteOwnedProductsCommand(IAPProduct product)
		{
			this.product = product;
		}

		protected override IEnumerator execute()
		{
			var owned = products;
			if (owned == null)
			{
				owned = ReadOwnedProductsCommand.Read()?.OwnedProducts ?? new HashSet<IAPProduct>();
				owned.Add(product);
			}

			var verified = lastVerified == 0 ? DateTimeOffset.Now.ToUnixTimeSeconds() : lastVerified;
			File.WriteAllText(ReadOwnedProductsCommand.SavePath, JSON.ToJSON(new OfflineProductStorage(verified, owned)));
			yield break;
		}
	}

	/// <summary>
	/// Reads the ownership cache; null when there is none.
	/// </summary>
	public class ReadOwnedProductsCommand : Command
	{
		internal static string SavePath => $"{Application.persistentDataPath}/ownership.json";

		private readonly Action<OfflineProductStorage> onRead;

		public ReadOwnedProductsCommand(Action<OfflineProductStorage> onRead)
		{
			this.onRead = onRead;
		}

		internal static OfflineProductStorage Read()
		{
			return File.Exists(SavePath) ? File.ReadAllText(SavePath).Deserialize<OfflineProductStorage>() : null;
		}

		protected override IEnumerator execute()
		{
			onRead(Read());
			yield break;
		}
	}
}
