/*
 * Polls a WWW request that the caller supplies every half second until it finishes or the timeout
 * passes, then reads SubmitToken from its JSON reply. The outcome is left in error or ReturnToken.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using CthulhuRealmsCore;
using com.belvaro;

namespace Assets.CthulhuRealms.UI.Scripts
{
	public class SendMoveWithTimeout
	{
		/// <summary>
		/// Must be assigned and already started before Send runs.
		/// </summary>
		public WWW www = null;
		public string error = null;

		public float timeout = 20f;
		public string ReturnToken { get; set; }

		public IEnumerator Send ()
		{
			// The deadline is counted in game time from the start of Send, 20 seconds by default.
			// Because of the half-second polling, it can be passed by up to 0.5 seconds.
			var endTime = Time.time + timeout;
			for (;;)
			{
				if (www.isDone)
				{
					// Got our response
					break;
				}

				if (Time.time > endTime)
				{
					// Out of time
					this.error = "Timeout";
					yield break;
				}

				yield return new WaitForSeconds(0.5f);
			}

			if (www.error != null)
			{
				this.error = www.error;
				yield break;
			}

			// The reply must be a flat JSON object whose values read as strings.
			var response = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);

			if (!response.ContainsKey("SubmitToken"))
			{
				QualeniaLogger.LogWarning("No token from {0}", www.text);
				this.error = "No token received";
				yield break;
			}
            
			this.ReturnToken = response["SubmitToken"];
		}	
	}
}
