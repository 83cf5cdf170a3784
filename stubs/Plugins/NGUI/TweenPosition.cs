// Stand-in for NGUI's TweenPosition: Begin puts the object at the end position at once.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(bool _end)
	{
		transform.localPosition = _end ? to : from;
	}

	public static TweenPosition Begin(GameObject _go, float _duration, Vector3 _pos)
	{
		TweenPosition _tween = _go.GetComponent<TweenPosition>();
		if (_tween == null)
			_tween = _go.AddComponent<TweenPosition>();

		_tween.from = _go.transform.localPosition;
		_tween.to = _pos;
		_tween.duration = _duration;
		_tween.OnUpdate(true);
		_tween.enabled = false;
		return _tween;
	}
}
