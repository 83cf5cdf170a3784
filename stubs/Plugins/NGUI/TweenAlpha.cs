// Stand-in for NGUI's TweenAlpha: sets the alpha of the UIRect on its object to from, then to.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(bool _end)
	{
		UIRect _rect = GetComponent<UIRect>();
		if (_rect != null)
			_rect.alpha = _end ? to : from;
	}
}
