/*
 * Collects a bug report from input fields, plus an optional screenshot and system details, and
 * posts it through wwwCall. Opening the reporter fills in the saved reporter name and deactivates
 * the objects of active QualeniaKeyMap components. Closing it reactivates those same objects and
 * then destroys the reporter. DoSend builds one shared dictionary in a fixed order, so later steps
 * can overwrite or extend earlier keys: user text, screenshot, system info, default fields,
 * console log, then each BugReporterData provider. The server reply decides whether the sending
 * panel shows a bug ID or an error.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace qualenia.cardsystem
{
	public class BugReporter : MonoBehaviour {
		public CanvasGroup canvasGroup;
		public BugReporterSendingPanel sendingPanel;
		
		public InputField reporterInput;
		public InputField issueDescriptionInput;
		public InputField stepsToReproduceInput;
		
		public Toggle systemInfoToggle;
		public Toggle screenshotToggle;

		public WwwCall wwwCall;

		/// <summary>
		/// Set only when the server answers with result ok; CloseSenderClick uses it to choose
		/// between closing everything and returning to the form.
		/// </summary>
		bool _reportSent;
		/// <summary>
		/// The objects this reporter switched off, kept so that exactly those are switched back on.
		/// </summary>
		List<GameObject> _deactivatedKeyInputs;
		
		
		void OnEnable () {
			canvasGroup.alpha = 1;
			if (PlayerPrefs.HasKey("bugsender"))
				reporterInput.text = PlayerPrefs.GetString("bugsender");
			ToggleKeyInputs(true);
		}

		/// <summary>
		/// Need to change states for certain things
		/// </summary>
		private void ToggleKeyInputs (bool deactivate) {
			// Only active and enabled objects are recorded, so objects that were already off stay
			// off after closing.
			if (deactivate) {
				_deactivatedKeyInputs = new List<GameObject>();
				var foundKeyDown = FindObjectsOfType<QualeniaKeyMap> ();
				foundKeyDown.ToList().ForEach(k => {
					if (k.isActiveAndEnabled) {
						_deactivatedKeyInputs.Add(k.gameObject);
						k.gameObject.SetActive (false);
					}
				});
			} else if (_deactivatedKeyInputs != null) {
				_deactivatedKeyInputs.ForEach(o => o.SetActive (true));
			}
		}

		public void SendClick () {
			StartCoroutine(DoSend());
		}

		public void CloseClick()
		{
			ToggleKeyInputs(false);
			Destroy(gameObject);
		}

		/// <summary>
		/// After a failed send only the sending panel is hidden, which leaves the filled-in form
		/// available for a retry.
		/// </summary>
		public void CloseSenderClick()
		{
			if (_reportSent)
            {
				ToggleKeyInputs(false);
				Destroy(gameObject);
			}
			else
            {
				sendingPanel.gameObject.SetActive(false);
            }
		}
		
		IEnumerator DoSend () {
			var data = new Dictionary<string, object> ();
			// The name is saved before sending so OnEnable can fill it in next time, even if the
			// send fails.
			PlayerPrefs.SetString("bugsender", reporterInput.text);
			PlayerPrefs.Save();

			data["bugsender"] = reporterInput.text;
			data["issuedescription"] = issueDescriptionInput.text;
			data["stepstoreproduce"] = stepsToReproduceInput.text;

			if (screenshotToggle.isOn) {
				// The reporter is made invisible and the end of the frame awaited, so ReadPixels
				// copies the rendered screen without the form.
				canvasGroup.alpha = 0;
				yield return new WaitForEndOfFrame();
				Texture2D screenImage = new Texture2D(Screen.width, Screen.height);
				screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
				screenImage.Apply();
				
				// The JPG bytes go in as a Base64 string so they fit in the JSON body.
				data["screenshot"] = Convert.ToBase64String(screenImage.EncodeToJPG());
				Destroy(screenImage);
				// Restore canvas
				yield return new WaitForEndOfFrame();
				canvasGroup.alpha = 1;
			}
			
			if (systemInfoToggle.isOn) {
				data ["systeminfo"] = GetSystemInfoJson();
			}

			// AddDefaultData overwrites dataprovider, and the base BugReporterData.AddData then
			// appends to it, giving for example "BugReporter [AddDefaultData], BugReporterData".
			data = AddDefaultData(data);

			// Do we have a console object?
			var optConsole = FindObjectOfType<Console>();
			if (optConsole != null) {
				data["log"] = optConsole.LastNRecords(200);
			} else {
				data["log"] = "Cannot find 'Console' to read logs...";
			}

			// Get the remaining data from the bug reporter data
			var dataProviders = FindObjectsOfType<BugReporterData>();
			
			if (dataProviders != null && dataProviders.Length > 0) {
				for(var iData = 0; iData < dataProviders.Length; iData++) {
					QualeniaLogger.Log("Add data from "+ dataProviders[iData].gameObject.name);
					// Each provider receives and returns the shared dictionary, so it sees keys
					// added by the reporter and by providers before it.
					data = dataProviders[iData].AddData(data);
				}
			}
		
			sendingPanel.ShowLoading();
			// Reset before each request, so a retry after a failure starts out as unsent.
			_reportSent = false;

			var request = new WwwRun(wwwCall.GenerateJson(data, null));
			yield return wwwCall.RunWww(request);

			var message = "Error: ";
			
			if (request.IsGood)
			{
				// A good response is parsed as JSON; its result field is compared with ok ignoring
				// case, and only then is bugid read.
				JObject r =  JsonConvert.DeserializeObject<JObject>(request.Text);
				
				if (r["result"].ToString().ToLower() == "ok") {
					_reportSent = true;
					sendingPanel.ShowResult("Bug ID is \"" + r["bugid"].ToString() + "\"");
				} else {
					message += r["message"].ToString();
				}
			}
			else
            {
				message += request.TextOrError;
            }

			if (!_reportSent)
            {
				sendingPanel.ShowResult(message);
			}
		}
		
		Dictionary<string, object> AddDefaultData (Dictionary<string, object> data) {
			data ["dataprovider"] = "BugReporter [AddDefaultData]";
			data ["platform"] = Application.platform.ToString ();
			data ["product"] = Application.productName;
			data ["version"] = QualeniaVersionNumber.Instance.ToString ();
			
			return data;
		}
		
		string GetSystemInfoJson () {
			Dictionary<string, object> data = new Dictionary<string, object> {
				["deviceModel"] = SystemInfo.deviceModel,
				["deviceName"] = SystemInfo.deviceName,
				["deviceType"] = SystemInfo.deviceType,
				["graphicsDeviceID"] = SystemInfo.graphicsDeviceID,
				["graphicsDeviceName"] = SystemInfo.graphicsDeviceName,
				["graphicsDeviceType"] = SystemInfo.graphicsDeviceType,
				["graphicsDeviceVendor"] = SystemInfo.graphicsDeviceVendor,
				["graphicsDeviceVendorID"] = SystemInfo.graphicsDeviceVendorID,
				["graphicsDeviceVersion"] = SystemInfo.graphicsDeviceVersion,
				["graphicsMemorySize"] = SystemInfo.graphicsMemorySize,
				["graphicsMultiThreaded"] = SystemInfo.graphicsMultiThreaded,
				["graphicsShaderLevel"] = SystemInfo.graphicsShaderLevel,
				["maxTextureSize"] = SystemInfo.maxTextureSize,
				["npotSupport"] = SystemInfo.npotSupport,
				["operatingSystem"] = SystemInfo.operatingSystem,
				["processorCount"] = SystemInfo.processorCount,
				["processorFrequency"] = SystemInfo.processorFrequency,
				["processorType"] = SystemInfo.processorType,
				["supportedRenderTargetCount"] = SystemInfo.supportedRenderTargetCount,
				["supports3DTextures"] = SystemInfo.supports3DTextures,
				["supportsComputeShaders"] = SystemInfo.supportsComputeShaders,
				["supportsImageEffects"] = SystemInfo.supportsImageEffects,
				["supportsInstancing"] = SystemInfo.supportsInstancing,
				["supportsRawShadowDepthSampling"] =SystemInfo.supportsRawShadowDepthSampling,
				["supportsRenderToCubemap"] = SystemInfo.supportsRenderToCubemap,
				["supportsShadows"] = SystemInfo.supportsShadows,
				["supportsSparseTextures"] = SystemInfo.supportsSparseTextures,
				["systemMemorySize"] = SystemInfo.systemMemorySize,
				["systemLanguage"] = Application.systemLanguage,
				["internetReachability"] = Application.internetReachability
			};
			
			// The system info becomes its own JSON string, so the report carries it as a string
			// value rather than a nested object.
			return JsonConvert.SerializeObject (data).ToString ();
		}
	}
}
