/*
 * Instantiates each listed prefab once behind a black screen and waits a frame, then destroys the
 * copies. After one more frame it removes the black screen and this whole GameObject.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class PrefabPreloader : MonoBehaviour
{
    public GameObject[] preloads;
    public GameObject blackScreen;

    void Start()
    {
        StartCoroutine(PreloadAssets());
    }

    private IEnumerator PreloadAssets()
    {
        blackScreen.SetActive(true);
        var instances = preloads.Select(p => Instantiate(p)).ToList();

        yield return 0;

        foreach (var instance in instances)
        {
            Destroy(instance);
        }

        yield return 0;

        Destroy(blackScreen);
        Destroy(gameObject);
    }
}
