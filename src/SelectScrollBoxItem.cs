/*
 * Label and toggle of one SelectScrollBox row, filled and read by it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectScrollBoxItem : MonoBehaviour
{
	public Text text;
	public Toggle toggle;
}
