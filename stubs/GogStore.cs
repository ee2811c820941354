// Stand-in for the GOG store (GOG Galaxy's in-game purchases): billing is not rebuilt. A purchase answers unpaid
// unless a test's own call has set PayPurchases; the store remembers which product ids were paid.
using System.Collections.Generic;

namespace Gog
{
	public static class GogStore
	{
		private static readonly HashSet<string> paid = new HashSet<string>();

		public static bool PayPurchases { get; set; }

		public static bool Purchase(string productId)
		{
			lock (paid)
			{
				if (PayPurchases) paid.Add(productId);
				return PayPurchases;
			}
		}

		public static bool IsPaid(string productId)
		{
			lock (paid) return paid.Contains(productId);
		}

		public static void Reset()
		{
			lock (paid)
			{
				PayPurchases = false;
				paid.Clear();
			}
		}
	}
}
