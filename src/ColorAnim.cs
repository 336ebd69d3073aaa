/*
 * Fades one material color on a target's MeshRenderer from its value at Start to a destination
 * over a fixed time, and pairs that with a component that builds such a fade from inspector
 * settings. Start records the time, renderer and start color, so it must run before Tick or
 * IsEnded. Each Tick then blends by the elapsed fraction.
 */
using UnityEngine;

public class ColorAnim : IQualeniaAnim
{
	public GameObject target;
	public Color destColor;
	public float duration;

	private float mStartTime;
	private Color mStartColor;
	public string colorProperty = "_Color";
	public int materialIndex = 0;
	private MeshRenderer mRenderer;
	public ColorAnim(GameObject target, Color dest, float t)
	{
		// A zero or negative duration is rejected, so the division in Tick never divides by zero.
		if (t <= 0)
			throw new UnityException("time = " + t);
		this.target = target;
		this.destColor = dest;
		this.duration = t;
	}
	public void Start()
	{
		this.mStartTime = Time.time;
		mRenderer = target.GetComponent<MeshRenderer>();
		mStartColor = mRenderer.materials[materialIndex].GetColor(colorProperty);
	}
	public void Tick()
	{
		// The elapsed fraction is clamped at 1. For example, with duration 2, one second in gives
		// 0.5 (the midway color), and anything past 2 seconds stays at the destination.
		float t = Mathf.Min(1, (Time.time - mStartTime) / duration);
		Color c = Color.Lerp(mStartColor, destColor, t);
		mRenderer.materials[materialIndex].SetColor(colorProperty, c);
	}

	public bool IsEnded
	{
		get { return Time.time >= mStartTime + duration; }
	}

	public void End()
	{
	}

	public void CreateDebug(GameObject o)
	{
		QualeniaColorAnim a = o.AddComponent<QualeniaColorAnim>();
		a.finalColor = destColor;
		a.duration = duration;
		a.target = target;
	}

}

public class QualeniaColorAnim : QualeniaAnim
{
	public Color finalColor;
	public GameObject target;
	public string targetParameter;

	public float duration = 0.5f;

	public void Start()
	{

	}

	public override IQualeniaAnim CreateAnim()
	{
		if (!string.IsNullOrEmpty(targetParameter))
		{
			// A non-empty parameter name replaces the inspector target with the parameter's
			// object, which may be null.
			target = GetObjectParameter(targetParameter);
		}
		return new ColorAnim(target, finalColor, duration);
	}
}
