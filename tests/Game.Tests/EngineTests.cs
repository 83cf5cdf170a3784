/*
 * Runs two engine checks. An action added to EventManager runs exactly once, on the second frame
 * after it was added. A singleton whose GameObject is destroyed compares equal to null after a
 * frame, while Instance then yields a new one.
 */
using Bratara;
using UnityEngine;
using Xunit;

public class EngineTests
{
	[Fact]
	public void EventManagerRunsAnAddedActionOnTheSecondFrame ()
	{
		Device.New ();
		int runs = 0;
		Player.Invoke (() => SingletonGameObject<EventManager>.Instance.AddEvent (() => runs++));

		Player.Frame ();
		Assert.Equal (0, runs);
		Player.Frame ();
		Assert.Equal (1, runs);
		Player.Frame ();
		Assert.Equal (1, runs);
	}

	[Fact]
	public void ADestroyedSingletonIsMadeAgain ()
	{
		Device.New ();
		EventManager first = SingletonGameObject<EventManager>.Instance;
		Object.Destroy (first.gameObject);
		Player.Frame ();

		Assert.True (first == null);
		Assert.False (SingletonGameObject<EventManager>.Instance == null);
	}
}
