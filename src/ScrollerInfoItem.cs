/// <summary>
/// Target transform for one element and whether it sits inside the visible window.
/// </summary>
public class ScrollerInfoItem
{
	public TransformStruct Loc;
	public bool IsInView;

	public ScrollerInfoItem(TransformStruct t, bool inView)
	{
		Loc = t;
		IsInView = inView;
	}
}
