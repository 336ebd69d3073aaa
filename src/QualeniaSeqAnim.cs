/*
 * Builds a sequential or parallel group from animation components and becomes their parameter
 * source. Initialize runs once: with no anims assigned, it fills them from
 * QualeniaAnimUtils.GetChildren on its own GameObject. Each CreateAnim call builds fresh child
 * animations in array order.
 */
using UnityEngine;

public class QualeniaSeqAnim : QualeniaAnim
{
	public SeqAnim.Mode animMode;
	public float delay;
	public QualeniaAnim[] anims;
	private bool mInitialized;

	void Initialize()
	{
		if (!mInitialized)
		{
			if (anims == null || anims.Length == 0)
			{
				anims = QualeniaAnimUtils.GetChildren<QualeniaAnim>(this.gameObject);
			}
			foreach (QualeniaAnim a in anims)
			{
				a.parameterSource = this;
			}
			mInitialized = true;
		}
	}

	public void Start()
	{
		Initialize();
	}
	public override IQualeniaAnim CreateAnim()
	{
		Initialize();
		SeqAnim seq = new SeqAnim(animMode, delay);

		foreach (QualeniaAnim a in anims)
		{
			seq.Add(a.CreateAnim());
		}

		return seq;
	}

	public void PlaySeq()
	{
		PlayAnim();
	}
}
