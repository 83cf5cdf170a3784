using UnityEngine;
using Bratara;

/// <summary>
/// UILogo.
/// </summary>
public sealed class UILogo : H5Layer
{
#region member methods	

	/// <summary>
	/// Disposes the logo.
	/// </summary>
	public void DisposeLogo()
	{
		// Popping the logo leads to DisposeObject, which starts the game.
		SingletonGameObject<GameManager>.Instance.Pop<UILogo>();
	}
#endregion
#region framework
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
		// Expects an object tagged Initialization to exist. When the logo is disposed, it triggers
		// ReadyToStart.
		Initialization	eInitialization	= SingletonObject<UtilManager>.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
		eInitialization.ReadyToStart();
	}
#endregion
}
