using System.Collections.Generic;
using Canis;
using Canis.utils.ids;
using JsonFx.Json;

namespace iap.claims
{
	public class ClaimResponse
	{
		public const string PENDING = "pending";
		public const string FULFILLED = "fulfilled";
		public const string DENIED = "denied";
		public const string ERROR = "error";

		[JsonName("id")]
		public string Id;

		[JsonName("status")]
		public string Status;

		[JsonName("archetype_ids")]
		public List<ArchetypeID> ArchetypeIDs = new List<ArchetypeID>();

		public bool FulfillmentDenied()
		{
			return Status == DENIED;
		}

		public override string ToString()
		{
			return $"claim {Id} ({Status}): {ArchetypeIDs.JoinString()}";
		}
	}
}
