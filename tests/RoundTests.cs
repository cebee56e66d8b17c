/*
 * Round tests start play through GameTest, mostly with Round, so the player sits alone at (150,
 * 150), and step time with wait. They check movement, eating, splitting and merging, mass loss,
 * the camera and score, the end of a round, pause, and the screenshot command.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class RoundTests : GameTest
{
	private int ActiveFood ()
	{
		return main.spawn.food_list.Count (food => food.Active);
	}

	// Job 5.
	[Fact]
	public void RoundStartsWithSkinOrPlainColourFoodBotsAndCentredStick ()
	{
		// The stick was pushed in the menu, yet play starts with the axis back at 0. The round
		// brings 500 food, 15 bots and the camera over the player.
		Do ("coins", "skins", "skin 0", "back", "move 1 1", "play");
		Assert.False (main.ui.menu.activeInHierarchy);
		Assert.True (main.ui.jump_button.activeSelf);
		Assert.Equal ("skin0", main.player.sprite_renderer.sprite.name);
		Assert.Equal (main.skins_color_list [0], main.player.cube_mesh.material.color);
		Assert.Equal (500, ActiveFood ());
		Assert.Equal (15, Object.FindObjectsOfType<Bot> ().Length);
		Assert.Equal (0, CrossPlatformInputManager.GetAxis ("Horizontal"));
		Assert.Equal (main.player.transform.position.x, main.camera.transform.position.x);
		Assert.Equal (main.player.transform.position.y, main.camera.transform.position.y);

		Do ("skins", "skin 0", "back", "play", "wait 0.1");
		Assert.Equal ("skin10", main.player.sprite_renderer.sprite.name);
		Assert.Contains (main.player.cube_mesh.material.color, main.color_list);
		Assert.Single (Object.FindObjectsOfType<Player> ());
	}

	// Job 6.
	[Fact]
	public void StickMovesTheCellInsideTheBorder ()
	{
		Player player = Round (10);
		// Pushing full right for 1 second moves the cell from x = 150 to between 161 and 163, and
		// y does not change. Started at 297, the same push stops at 298.
		Do ("move 1 0", "wait 1");
		Assert.InRange (player.transform.position.x, 161, 163);
		Assert.Equal (150, player.transform.position.y);

		player.transform.position = new Vector3 (297, 150, 0);
		Do ("wait 1");
		Assert.Equal (298, player.transform.position.x);
	}

	// Job 7.
	[Fact]
	public void EatingFoodAddsMassAndMissingFoodReturnsEveryFiveSeconds ()
	{
		Player player = Round (10);
		Food food = PlaceFood (150, 150);
		Do ("wait 0.1");
		Assert.Equal (11, player.mass.Value);
		Assert.Equal (1, main.stat_eat_mass);
		Assert.False (food.Active);

		// At 4.9 seconds only the corner food kept by Round is active; by 5.0 seconds all 500 are
		// back.
		Do ("wait 4.8");
		Assert.Equal (1, ActiveFood ());
		Do ("wait 0.1");
		Assert.Equal (500, ActiveFood ());
	}

	// Job 9.
	[Fact]
	public void JumpSplitsAndPartsMergeAfterTwoSeconds ()
	{
		Player player = Round (30);
		// A mass of 30 splits into two halves of 15. They are still apart at 1.8 seconds and have
		// merged back to 30 by 2.2 seconds.
		Do ("jump");
		Assert.Equal (2, main.player_part.Count);
		Assert.Equal (15, player.mass.Value);
		Assert.Equal (15, main.player_part [1].mass.Value);

		Do ("wait 1.8");
		Assert.Equal (2, main.player_part.Count);
		Do ("wait 0.4");
		Assert.Single (main.player_part);
		Assert.Equal (30, player.mass.Value);

		// Steering left, the part drifts after its leader and is not pulled in.
		Do ("move -1 0", "jump", "wait 1");
		Assert.True (Vector3.Distance (player.transform.position, main.player_part [1].transform.position) > 10);
	}

	[Fact]
	public void SplitNeedsThreeStartMassesAndAFreePartSlot ()
	{
		// A mass of 29 is too little to split. A mass of 60 splits once, and then the limit of 2
		// parts set here stops a third.
		Player player = Round (29);
		Do ("jump");
		Assert.Single (main.player_part);

		player.mass.Value = 60;
		main.max_count_part = 2;
		Do ("jump");
		Assert.Equal (2, main.player_part.Count);
		Do ("jump");
		Assert.Equal (2, main.player_part.Count);
	}

	// Job 10.
	[Fact]
	public void CellLosesAThirtiethEveryFourSeconds ()
	{
		Player player = Round (60);
		Do ("wait 3.9");
		Assert.Equal (60, player.mass.Value);
		Do ("wait 0.2");
		// At the 4-second mark, 60 / 30 = 2 is lost.
		Assert.Equal (58, player.mass.Value);
	}

	// Job 11.
	[Fact]
	public void CameraFollowsAndPullsBackAndScoreKeepsTheBest ()
	{
		Player player = Round (10);
		// A mass of 40 puts the camera at z = -55. The score text keeps 40 after the mass drops to
		// 20.
		player.mass.Value = 40;
		Do ("wait 0.1");
		Assert.Equal (-55, main.camera.transform.position.z, 3);
		Assert.Equal ("Score: 40", main.ui.score_text.text);

		Do ("move 0 1", "wait 1");
		Assert.Equal (player.transform.position.y, main.camera.transform.position.y);
		player.mass.Value = 20;
		Do ("wait 0.1");
		Assert.Equal ("Score: 40", main.ui.score_text.text);
		Assert.Equal (40, main.stat_max_mass);
	}

	// Job 13.
	[Fact]
	public void LastCellEatenEndsTheRoundWithResults ()
	{
		Player player = Round (10, 1);
		Do ("wait 2");
		// After 2 seconds, a still 40 bot placed on the 10 player eats the only cell. This ends
		// the round with a video ad and a results line showing 00:02.
		PlaceBot (0, 40, 150, 150, true);
		Do ("wait 0.1");
		Assert.False (main.is_game);
		Assert.False (player.gameObject.activeSelf);
		Assert.Contains ("Ad shown: video", Printed ());
		Assert.Equal ("[menu] name:   coins: 0  skin: skin10\n[result] best mass: 10  eaten mass: 0  bots eaten: 0  time: 00:02",
			Program.Screen ().Replace ("\r", ""));
	}

	[Fact]
	public void EatenPartLeavesTheRestAndTheCameraMovesToIt ()
	{
		Player player = Round (30, 1);
		Do ("jump");
		Player clone = main.player_part [1];
		// The clone is moved away, so the bot at the leader's spot eats only the leader. The clone
		// then becomes main.player and the camera moves to it.
		clone.transform.position = new Vector3 (100, 150, 0);
		Bot bot = PlaceBot (0, 40, 150, 150, true);
		Do ("wait 0.1");
		Assert.True (main.is_game);
		Assert.Equal (new[] { clone }, main.player_part);
		Assert.Same (clone, main.player);
		Assert.Equal (clone.transform.position.x, main.camera.transform.position.x);

		bot.transform.position = clone.transform.position;
		Do ("wait 0.1");
		Assert.False (main.is_game);
		Assert.True (main.ui.result.activeInHierarchy);
	}

	// Job 14.
	[Fact]
	public void PauseStopsTimeAndOnePauseInFiveShowsAnAd ()
	{
		Player player = Round (10);
		Do ("move 1 0");
		NextRandom (v => v > 0.2f);
		Do ("pause");
		Assert.Equal (0, Time.timeScale);
		// While time scale is 0, neither the position nor stat_time_game changes over 2 seconds.
		// After resuming, 1 second of play gives stat_time_game 1.
		float x = player.transform.position.x, time = main.stat_time_game;
		Do ("wait 2");
		Assert.Equal (x, player.transform.position.x);
		Assert.Equal (time, main.stat_time_game);

		Do ("resume", "wait 1");
		Assert.False (main.ui.pause.activeSelf);
		Assert.True (player.transform.position.x > x);
		Assert.Equal (1, main.stat_time_game, 3);
		Assert.DoesNotContain ("Ad shown", Printed ());

		NextRandom (v => v <= 0.2f);
		Do ("pause");
		Assert.Contains ("Ad shown: video", Printed ());
	}

	// Job 15.
	[Fact]
	public void MenuFromARoundShowsResultsThenMayShowAnAd ()
	{
		Round (10);
		NextRandom (v => v > 0.2f);
		// Going to the menu from pause restores time scale 1 and shows 7.5 seconds as 00:07. The
		// menu's own ad draw comes between 6.9 and 7.1 seconds later.
		Do ("wait 7.5", "pause", "menu");
		Assert.False (main.is_game);
		Assert.False (main.ui.pause.activeSelf);
		Assert.Equal (1, Time.timeScale);
		Assert.Equal ("00:07", main.ui.time_game.text);
		Printed ();

		Do ("wait 6.9");
		Assert.DoesNotContain ("Ad shown", Printed ());
		NextRandom (v => v <= 0.2f);
		Do ("wait 0.2");
		Assert.Contains ("Ad shown: video", Printed ());
	}

	// Job 16.
	[Fact]
	public void TabWritesAScreenshot ()
	{
		Do ("shot");
		// The screenshot is named from the unscaled time to one decimal place and is looked up in
		// the working directory.
		string file = string.Format ("Screen_{0}.png", Time.unscaledTime.ToString ("F1"));
		Assert.True (File.Exists (file));
		File.Delete (file);
	}
}
