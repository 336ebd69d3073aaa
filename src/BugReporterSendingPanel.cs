/*
 * Switches a panel between a loading state, which activates the panel and clears the text, and a
 * result message.
 */
using UnityEngine;
using UnityEngine.UI;

public class BugReporterSendingPanel : MonoBehaviour
{
	
	public GameObject loadingObject;
	public Text resultText;
	
	public void ShowLoading()
	{
		gameObject.SetActive(true);
		loadingObject.SetActive(true);
		resultText.text = string.Empty;
	}
	
	public void ShowResult(string text)
	{
		loadingObject.SetActive (false);
		resultText.text = text;
	}
}
