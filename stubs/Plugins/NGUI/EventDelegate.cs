// Stand-in for NGUI's EventDelegate: a parameterless callback kept in lists that widgets run.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private Callback mCallback;

	public EventDelegate(Callback _callback)
	{
		mCallback = _callback;
	}

	public void Execute()
	{
		if (mCallback != null)
			mCallback();
	}

	public static EventDelegate Add(List<EventDelegate> _list, Callback _callback)
	{
		EventDelegate _delegate = new EventDelegate(_callback);
		_list.Add(_delegate);
		return _delegate;
	}

	public static void Execute(List<EventDelegate> _list)
	{
		if (_list == null)
			return;

		for (int i = 0; i < _list.Count; ++i)
			_list[i].Execute();
	}
}
