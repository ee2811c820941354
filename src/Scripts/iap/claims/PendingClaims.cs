using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Canis.json;
using Canis.utils.ids;
using JsonFx.Json;
using solnerex.core.commands;
using UnityEngine;

namespace iap.claims
{
	/// <summary>
	/// The claims not yet fulfilled or failed, by claim id, kept in a file so that they are asked for again at start.
	/// </summary>
	public class PendingClaims
	{
		[JsonName("claims")]
		public Dictionary<string, List<ArchetypeID>> Claims = new Dictionary<string, List<ArchetypeID>>();

		internal static string SavePath => $"{Application.persistentDataPath}/pending_claims.json";

		internal static PendingClaims Read()
		{
			return File.Exists(SavePath) ? File.ReadAllText(SavePath).Deserialize<PendingClaims>() : new PendingClaims();
		}

		internal void Write()
		{
			File.WriteAllText(SavePath, JSON.ToJSON(this));
		}
	}

	public class GetPendingClaims : Command
	{
		private readonly Action<PendingClaims> onPendingClaims;

		public GetPendingClaims(Action<PendingClaims> onPendingClaims)
		{
			this.onPendingClaims = onPendingClaims;
		}

		protected override IEnumerator execute()
		{
			onPendingClaims(PendingClaims.Read());
			yield break;
		}
	}

	public class AddPendingClaim : Command
	{
		private readonly string claimId;
		private readonly List<ArchetypeID> archetypeIds;

		public AddPendingClaim(string claimId, List<ArchetypeID> archetypeIds)
		{
			this.claimId = claimId;
			this.archetypeIds = archetypeIds;
		}

		protected override IEnumerator execute()
		{
			var pending = PendingClaims.Read();
			pending.Claims[claimId] = archetypeIds;
			pending.Write();
			yield break;
		}
	}

	public class RemovePendingClaim : Command
	{
		private readonly string claimId;

		public RemovePendingClaim(string claimId)
		{
			this.claimId = claimId;
		}

		protected override IEnumerator execute()
		{
			var pending = PendingClaims.Read();
			pending.Claims.Remove(claimId);
			pending.Write();
			yield break;
		}
	}
}
