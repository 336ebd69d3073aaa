/*
 * On load, applies the saved Settings.FrameRate preference, or the inspector value if none is
 * stored, then destroys its GameObject ten seconds later.
 */
using UnityEngine;

public class SetFrameRate : MonoBehaviour
{
    public int targetFrameRate;

    // Use this for initialization
    void Awake()
    {
        if (PlayerPrefs.HasKey("Settings.FrameRate"))
        {
            targetFrameRate = PlayerPrefs.GetInt("Settings.FrameRate");
        }

        Application.targetFrameRate = targetFrameRate;

        Destroy(this.gameObject, 10.0f);
    }
}
