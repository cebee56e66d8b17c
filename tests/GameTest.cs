using System;
using System.IO;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test starts the scene as the start does, with empty prefs, and drives it with the start's
/// commands. No exception may be printed.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter output = new StringWriter ();
	private int read;
	protected MainController main;

	protected GameTest ()
	{
		Console.SetOut (output);
		PlayerPrefs.file = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".json");
		Random.InitState (1);
		Launch ();
	}

	public void Dispose ()
	{
		Console.SetOut (console);
		File.Delete (PlayerPrefs.file);
		Assert.DoesNotContain ("Exception", output.ToString ());
	}

	protected void Launch ()
	{
		Scene.Start ();
		main = MainController.Instance;
	}

	protected static void Do (params string[] commands)
	{
		foreach (string command in commands)
			Program.Command (command);
	}

	/// <summary>
	/// What was printed since the last call.
	/// </summary>
	protected string Printed ()
	{
		string printed = output.ToString ().Substring (read);
		read += printed.Length;
		return printed;
	}

	/// <summary>
	/// Seeds Random so that the nth value drawn from now on passes wanted.
	/// </summary>
	protected static void NextRandom (Func<float, bool> wanted, int nth = 1)
	{
		for (int seed = 0;; seed++) {
			Random.InitState (seed);
			float value = 0;
			for (int i = 0; i < nth; i++)
				value = Random.value;
			if (wanted (value)) {
				Random.InitState (seed);
				return;
			}
		}
	}

	/// <summary>
	/// Starts a round with the player at the map's centre and nothing near: one food left in a corner,
	/// so that bots always have a target, and all bots but the first kept ones taken out.
	/// </summary>
	protected Player Round (int mass, int kept_bots = 0)
	{
		Do ("play");
		foreach (Food food in main.spawn.food_list)
			food.Active = false;
		main.spawn.food_list [1].Active = true;
		main.spawn.food_list [1].transform.position = new Vector3 (10, 10, 19);
		for (int i = kept_bots; i < main.spawn.bot_list.Count; i++)
			main.spawn.bot_list [i].gameObject.SetActive (false);
		main.player.transform.position = new Vector3 (150, 150, 0);
		main.player.mass.Value = mass;
		return main.player;
	}

	/// <summary>
	/// A kept bot, placed; a still one does not move by itself.
	/// </summary>
	protected Bot PlaceBot (int index, int mass, float x, float y, bool still = false)
	{
		Bot bot = main.spawn.bot_list [index];
		bot.mass.Value = mass;
		bot.transform.position = new Vector3 (x, y, 0);
		bot.enabled = !still;
		return bot;
	}

	protected Food PlaceFood (float x, float y)
	{
		Food food = main.spawn.food_list [0];
		food.Active = true;
		food.transform.position = new Vector3 (x, y, 19);
		return food;
	}
}
