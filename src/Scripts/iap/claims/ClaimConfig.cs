using System;
using System.Collections.Generic;

namespace iap.claims
{
	public class ClaimEnvironment
	{
		public readonly string ClaimsURL;

		public ClaimEnvironment(string claimsURL)
		{
			ClaimsURL = claimsURL;
		}
	}

	public static class ClaimUrlHelper
	{
		/// <summary>
		/// Setting: the claims URL of each environment.
		/// </summary>
		public static readonly Dictionary<string, string> ClaimURLs = new Dictionary<string, string>();

		public static ClaimEnvironment getClaimEnvironment(string environment)
		{
			return new ClaimEnvironment(ClaimURLs.GetValueOrDefault(environment));
		}
	}

	public class ClaimConfig
	{
		public readonly string[] Ids;

		public string Client;
		public string AuthTokenType;
		public string AuthToken;
		public ClaimEnvironment Environment;
		public Action<ClaimResponse> OnClaimSuccess;
		public Action<string> OnClaimFailure;

		public ClaimConfig(params string[] ids)
		{
			Ids = ids;
		}
	}
}
