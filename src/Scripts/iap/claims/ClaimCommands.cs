using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Canis.json;
using solnerex.core.commands;
using solnerex.core.networking.commands;
using UnityEngine.Networking;

namespace iap.claims
{
	/// <summary>
	/// Submits a claim for the product ids of its config; its success hands on the new claim.
	/// </summary>
	public class SubmitClaimCommand : Command
	{
		private readonly ClaimConfig config;

		public SubmitClaimCommand(ClaimConfig config)
		{
			this.config = config;
		}

		protected override IEnumerator execute()
		{
			var body = JSON.ToJSON(new Dictionary<string, object> { { "client", config.Client }, { "product_ids", config.Ids } });
			var request = ClaimRequest.Create(config.Environment.ClaimsURL, UnityWebRequest.kHttpVerbPOST, config.AuthTokenType, config.AuthToken, body);
			yield return request;

			if (ClaimRequest.Failed(request))
			{
				config.OnClaimFailure(request.Response.ErrorMessage);
			}
			else
			{
				config.OnClaimSuccess(request.Response.Text.Deserialize<ClaimResponse>());
			}
		}
	}

	/// <summary>
	/// Asks for a claim's status until it is fulfilled or failed.
	/// </summary>
	public class GetClaimStatusCommand : Command
	{
		private readonly string claimId;
		private readonly ClaimEnvironment environment;
		private readonly string authToken;
		private readonly string authTokenType;
		private readonly Action<ClaimResponse> onFulfilled;
		private readonly Action<ClaimResponse> onFailed;

		public GetClaimStatusCommand(string claimId, ClaimEnvironment environment, string authToken, string authTokenType,
			Action<ClaimResponse> onFulfilled, Action<ClaimResponse> onFailed)
		{
			this.claimId = claimId;
			this.environment = environment;
			this.authToken = authToken;
			this.authTokenType = authTokenType;
			this.onFulfilled = onFulfilled;
			this.onFailed = onFailed;
		}

		protected override IEnumerator execute()
		{
			var response = new ClaimResponse { Id = claimId, Status = ClaimResponse.PENDING };
			while (response.Status == ClaimResponse.PENDING)
			{
				var request = ClaimRequest.Create(environment.ClaimsURL + "/" + claimId, UnityWebRequest.kHttpVerbGET, authTokenType, authToken, null);
				yield return request;

				response = ClaimRequest.Failed(request)
					? new ClaimResponse { Id = claimId, Status = ClaimResponse.ERROR }
					: request.Response.Text.Deserialize<ClaimResponse>();
			}

			if (response.Status == ClaimResponse.FULFILLED)
			{
				onFulfilled(response);
			}
			else
			{
				onFailed(response);
			}
		}
	}

	internal static class ClaimRequest
	{
		internal static SolnerexWebRequestCommand Create(string url, string method, string authTokenType, string authToken, string body)
		{
			var headers = new Dictionary<string, string>
			{
				{ "Content-type", "application/json" },
				{ "Authorization", authTokenType + " " + authToken }
			};
			var upload = body == null ? null : new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
			return new SolnerexWebRequestCommand(url, method, headers, null, upload, 30, null);
		}

		internal static bool Failed(SolnerexWebRequestCommand request)
		{
			return request.Response.HasHttpError || request.Response.HasNetworkError;
		}
	}
}
