/*
 * Zooms the main camera onto a target object: the target tweens to an upright pose shifted by
 * targetDelta, and the camera tweens to a point above it, looking straight down, at a height that
 * fits the target in view. The target's pose from before the zoom is kept so it can be put back on
 * ZoomOut or when Rezoom switches targets, and the camera returns to the pose recorded in Start.
 * ZoomTarget is the usual entry point, choosing between a fresh zoom and a rezoom.
 */
using DG.Tweening;
using UnityEngine;

public class ZoomCameraHandler : MonoBehaviour
{
    public QualeniaAnimHelper animController;

    public GameObject target;
    /// <summary>
    /// Duration of both the camera and target tweens.
    /// </summary>
    public float timing;
    public Vector3 cameraDelta;
    public Vector3 targetDelta;
    public com.belvaro.QualeniaSound clip;
    [Range(0.0f, 1.0f)]
    public float zoomPct = 0.8f;

    /// <summary>
    /// Decides whether ZoomTarget starts a fresh zoom or rezooms onto a new target.
    /// </summary>
    private bool mZoomedIn;

    /// <summary>
    /// Pose TransformAnim reports as the target's destination when the zoom began; after
    /// ReleaseTargetPos it is null and the target is not put back.
    /// </summary>
    [System.NonSerialized]
    TransformStruct oldTargetPos;

    [System.NonSerialized]
    Tween mTargetTween;

    [System.NonSerialized]
    TransformStruct originalCameraPos;

    /// <summary>
    /// The home pose is recorded once here, so camera moves made elsewhere later are not what
    /// ZoomOut returns to.
    /// </summary>
    void Start()
    {
        originalCameraPos = new TransformStruct(Camera.main.transform);
    }

    void KillTargetTween()
    {
        if (mTargetTween != null)
        {
            mTargetTween.Kill();
        }
        mTargetTween = null;
    }

    void SaveTargetPos()
    {
        oldTargetPos = TransformAnim.GetDestination(target);
    }

    /// <summary>
    /// The target is moved to its zoomed pose only long enough to read its renderer bounds there,
    /// then restored so its tween starts from where it was.
    /// </summary>
    void InternalZoom()
    {
        var newt = oldTargetPos.Translate(targetDelta);
        newt.rotation = Quaternion.Euler(Vector3.zero);
        var oldt = new TransformStruct(target.transform);
        newt.SetTransform(target.transform);

        var bounds = target.GetComponent<Renderer>().bounds;
        oldt.SetTransform(target.transform);

        var size = bounds.size.z;
        var up = Vector3.up;
        var camera = Camera.main;
        // Example: bounds depth 1, zoomPct 0.8, field of view 60: 1 / 0.8 × 0.5 = 0.625, divided
        // by tan 30° ≈ 0.577, gives a height of about 1.08.
        var boardHeight = size / zoomPct * 0.5f / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        var updelta = up * boardHeight;

        // cameraDelta is scaled by that height, so the offset grows with the target's size.
        var cameraDest = newt.Translate(updelta).Translate(cameraDelta * boardHeight);
        // A 90 degree turn about x points the camera's forward straight down.
        cameraDest.rotation = Quaternion.Euler(Vector3.right * 90.0f);
        cameraDest.Tween(Camera.main.transform, timing);
        // Any earlier target tween is killed so it cannot keep moving the target against the new
        // one.
        KillTargetTween();
        mTargetTween = newt.Tween(target.transform, timing);
    }

    public void ReleaseTargetPos()
    {
        oldTargetPos = null;
    }

    /// <summary>
    /// Puts the old target back at its saved pose before switching; the camera is not reset and
    /// tweens straight from where it is.
    /// </summary>
    public void Rezoom(GameObject newt)
    {
        if (oldTargetPos != null)
        {
            oldTargetPos.SetTransform(target.transform);
        }
        target = newt;
        SaveTargetPos();
        InternalZoom();
    }

    public void ZoomTarget(GameObject g)
    {
        if (mZoomedIn)
        {
            Rezoom(g);
        }
        else
        {
            target = g;
            Zoom();
        }
    }

    /// <summary>
    /// Does nothing without a target; otherwise saves the target's pose before moving anything, so
    /// ZoomOut can restore it.
    /// </summary>
    public void Zoom()
    {
        if (target == null)
            return;
        if (clip != null)
        {
            AudioSource.PlayClipAtPoint(clip.clip, Camera.main.transform.position);
        }
        SaveTargetPos();
        mZoomedIn = true;
        InternalZoom();
    }

    /// <summary>
    /// Does nothing unless zoomed in. The camera tweens home while the target snaps back at once,
    /// after its running tween is killed so that tween cannot move it again.
    /// </summary>
    public void ZoomOut()
    {
        if (target == null || !mZoomedIn)
            return;
        originalCameraPos.Tween(Camera.main.transform, timing);
        KillTargetTween();
        if (oldTargetPos != null)
        {
            oldTargetPos.SetTransform(target.transform);
        }
        target = null;
        mZoomedIn = false;
    }
}
