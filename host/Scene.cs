using UnityEngine;
using Bratara;

/// <summary>
/// What the game's scene holds: the Initialization object (Resources/Scene/Initialization), the UI root,
/// the main camera, the two audio sources and the touch object, each with its tag.
/// </summary>
public static class Scene
{
	public static GameObject Build ()
	{
		Add ("UIRoot", kTAG.UIRoot);
		Add ("Main Camera", kTAG.MainCamera).AddComponent<Camera> ();
		Add ("BGM", kTAG.AudioSourceForBGM).AddComponent<AudioSource> ();
		Add ("Effect", kTAG.AudioSourceForEffect).AddComponent<AudioSource> ();
		Add ("InputTouchObject", kTAG.InputTouchObject).AddComponent<BoxCollider> ();

		GameObject init = Object.Instantiate (Resources.Load<GameObject> ("Scene/Initialization"));
		init.tag = kTAG.Initialization.ToString ();
		return init;
	}

	private static GameObject Add (string _name, kTAG _tag)
	{
		GameObject obj = new GameObject (_name);
		obj.tag = _tag.ToString ();
		return obj;
	}
}
