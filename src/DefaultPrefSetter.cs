/*
 * Writes an int preference and saves it only when the key is not stored yet, so it seeds a default
 * without overwriting a saved value.
 */
using UnityEngine;
using com.belvaro;

public class DefaultPrefSetter : MonoBehaviour {
    public string pref;

    public void SetInt(int v) {
        bool hasPref = PlayerPrefs.HasKey(pref);
        QualeniaLogger.Log("hasPref " + pref + " = " + hasPref);
        if (!hasPref) {
            QualeniaLogger.Log("DefaultPrefSetter setting " + pref + " = " + v);
            PlayerPrefs.SetInt(pref, v);
            PlayerPrefs.Save();
        }
    }
}
