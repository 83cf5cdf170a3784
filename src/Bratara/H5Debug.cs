/*
 * Wraps Unity logging, line drawing, a debug popup and toasts behind [Conditional("H5Debug")].
 * Calls to those methods, argument evaluation included, are dropped from builds that do not define
 * the H5Debug symbol. isDebugBuild is not conditional and always reads Debug.isDebugBuild.
 */
namespace Bratara
{
	using System;
	using System.Diagnostics;
	using UnityEngine;
	using Debug = UnityEngine.Debug;


	public static class H5Debug
	{
		public static bool isDebugBuild
		{
			get { return Debug.isDebugBuild; }
		}

		[Conditional("H5Debug")]
		public static void ShowPopup(string _text)
		{
			// Shows the text in a UIPopup whose confirm button is labelled with
			// E_TEXT.ERROR_ADMIN_INFORMATION.
			var _UIPopup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
			_UIPopup.UpdateUI(_text);
			_UIPopup.UpdateConfirmBtn(true, null, E_TEXT.ERROR_ADMIN_INFORMATION);
			_UIPopup.Show();
		}

		[Conditional("H5Debug")]
		public static void Toast(string _text)
		{
			// Also writes the message and the current stack trace to the Unity log, to help locate
			// the caller.
			var _UIToast = SingletonGameObject<PoolManager>.Instance.Pop<UIToast>();
			_UIToast.Show("[ Dev ] " + _text);
			Debug.Log("[ Dev ] " + _text);
			Debug.Log("[ Dev ] " + Environment.StackTrace);
		}

		[Conditional("H5Debug")]
		public static void Log(object message, bool _printSymbol = false)
		{
			// With _printSymbol true the message is prefixed with "[ H5Debug ]".
			if(_printSymbol)
				Debug.Log("[ H5Debug ] " + message);
			else
				Debug.Log(message);
		}

		[Conditional("H5Debug")]
		public static void Log(object _message, UnityEngine.Object _context)
		{
			Debug.Log(_message, _context);
		}

		[Conditional("H5Debug")]
		public static void LogError(object _message)
		{
			Debug.LogError(_message);
		}

		[Conditional("H5Debug")]
		public static void LogError(object _message, UnityEngine.Object _context)
		{
			Debug.LogError(_message, _context);
		}

		[Conditional("H5Debug")]
		public static void LogWarning(object _message)
		{
			// ToString is called on the message, so a null message throws here; the stack trace is
			// logged after the warning.
			Debug.LogWarning(_message.ToString());
			Debug.Log("[ Dev ] " + Environment.StackTrace);
		}

		[Conditional("H5Debug")]
		public static void LogWarning(object _message, UnityEngine.Object _context)
		{
			Debug.LogWarning(_message.ToString(), _context);
		}

		[Conditional("H5Debug")]
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color = new Color(), float _duration = 0.0f, bool _depthTest = true)
		{
			// The default color is new Color(), all components zero, which is transparent black.
			Debug.DrawLine(_start, _end, _color, _duration, _depthTest);
		}

		[Conditional("H5Debug")]
		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color = new Color(), float _duration = 0.0f, bool _depthTest = true)
		{
			Debug.DrawRay(_start, _dir, _color, _duration, _depthTest);
		}

		[Conditional("H5Debug")]
		public static void Assert(bool _condition)
		{
			// Throws a plain Exception with no message when the condition is false; without the
			// symbol the condition is not even evaluated.
			if(!_condition)
				throw new Exception();
		}
	}
}
