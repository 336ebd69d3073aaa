// Stand-in for the third-party plug-in classes the scenes hold: the expansion-file downloader, the spell-effect and bleed effects, and the exploder's data types.
using UnityEngine;

// Expansion files are fetched only on a store build for Android; here there is nothing to fetch.
public class GooglePlayDownloader : MonoBehaviour
{
    public bool IsComplete { get { return true; } }
}

// A spell effect that flies from where it is made to its Target, then ends.
public class EffectSettings : MonoBehaviour
{
    public GameObject Target;
    public float MoveSpeed = 10f;

    public bool IsDestroying { get; private set; }

    void Update()
    {
        if (IsDestroying || Target == null) return;
        var from = transform.position;
        var to = Target.transform.position;
        float dist = Vector3.Distance(from, to);
        float step = MoveSpeed * Time.deltaTime;
        if (dist <= step)
        {
            transform.position = to;
            IsDestroying = true;
            Destroy(gameObject);
            return;
        }
        transform.position = from + (to - from) * (step / dist);
    }
}

// The screen-bleed effect: the amount of blood it shows, raised by the game.
public class BleedBehavior : MonoBehaviour
{
    public static float BloodAmount;
}

namespace Exploder
{
    public class ExploderMesh { }

    public class ExploderTransform { }

    public class ExploderOption : MonoBehaviour { }
}
