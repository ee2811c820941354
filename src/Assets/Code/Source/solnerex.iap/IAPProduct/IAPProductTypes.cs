/*
 * Names the three kinds of store product: consumable, non-consumable and subscription.
 */
using System.Reflection;

namespace solnerex.iap.store
{
	[System.Reflection.Obfuscation(Exclude = false, ApplyToMembers = true, StripAfterObfuscation = true)]
	public enum IAPProductTypes
	{
		Consumable,
		NonConsumable,
		Subscription
	}
}
