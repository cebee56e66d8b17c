/*
 * Bot tests drive a round through GameTest: each keeps a few spawned bots, sets their masses and
 * positions, advances time with wait commands and checks masses, the eat counters and the bots'
 * parts. Bots placed as still are disabled, so they do not move by themselves and only the player
 * or the free bots act.
 */
using UnityEngine;
using Xunit;

public class BotTests : GameTest
{
	// Job 8.
	[Fact]
	public void HeavierCellCoveringABotEatsIt ()
	{
		Player player = Round (30, 1);
		// One unit from the centre of the 30 player, the 10 bot is eaten: 30 + 10 = 40, and the
		// bot stays active but is put back away from the player.
		Bot bot = PlaceBot (0, 10, 151, 150, true);
		Do ("wait 0.1");
		Assert.Equal (40, player.mass.Value);
		Assert.Equal (10, main.stat_eat_mass);
		Assert.Equal (1, main.stat_eat_bot);
		Assert.True (bot.gameObject.activeSelf);
		Assert.True (Vector3.Distance (bot.transform.position, player.transform.position) > 1);
	}

	[Fact]
	public void EatingNeedsTheRatioAndTheBotWellInside ()
	{
		Player player = Round (24, 1);
		Bot bot = PlaceBot (0, 20, 150, 150, true);
		Do ("wait 0.1");
		// At 24 against a 20 bot nothing is eaten, even though both centres are at (150, 150).
		Assert.Equal (24, player.mass.Value);

		// At 25 and 20 the bot's centre must be within 6.32 / 2 - 5.66 / 4 = 1.75.
		player.mass.Value = 25;
		// Two units off is outside that limit, so nothing is eaten; 1.5 units off is inside it and
		// gives 25 + 20 = 45.
		bot.transform.position = new Vector3 (152, 150, 0);
		Do ("wait 0.1");
		Assert.Equal (25, player.mass.Value);

		bot.transform.position = new Vector3 (151.5f, 150, 0);
		Do ("wait 0.1");
		Assert.Equal (45, player.mass.Value);
	}

	[Fact]
	public void LastBotPartRespawnsAtStartMassAndOtherPartsAreRemoved ()
	{
		Round (10, 1);
		Bot bot = PlaceBot (0, 60, 50, 50, true);
		bot.Separation ();
		// Separation adds the bot's second part at index 1. When the original dies, that part
		// takes its place in spawn.bot_list and stops being a clone.
		Bot part = main.bot_parts [0] [1];
		bot.Die ();
		Assert.Equal (new[] { part }, main.bot_parts [0]);
		Assert.Same (part, main.spawn.bot_list [0]);
		Assert.False (part.is_clone);
		Assert.False (bot.gameObject.activeSelf);

		// The seed makes the third value drawn from here at least 0.2 before the last part dies
		// and comes back at mass 10.
		NextRandom (v => v >= 0.2f, 3);
		part.Die ();
		Assert.Equal (10, part.mass.Value);
		Assert.True (part.gameObject.activeSelf);
	}

	// Job 12.
	[Fact]
	public void BotsSeekFoodChaseSmallerCellsAndFleeBiggerOnes ()
	{
		Round (20, 5);
		Bot chaser = PlaceBot (0, 29, 130, 150);
		Bot runner = PlaceBot (1, 10, 170, 150);
		Bot eater = PlaceBot (2, 10, 50, 250);
		// Below each, a prey and a threat nearer than the cell, which is listed first.
		PlaceBot (3, 10, 130, 135, true);
		PlaceBot (4, 29, 170, 135, true);
		PlaceFood (60, 250);
		Do ("wait 1");
		// The 29 chaser moves down toward the 10 prey below it, and the 10 runner moves up away
		// from the 29 threat below it.
		Assert.True (chaser.transform.position.y < 145);
		Assert.True (runner.transform.position.y > 155);
		Do ("wait 2");
		Assert.Equal (11, eater.mass.Value);
	}

	[Fact]
	public void BotSplitsToAttackAndItsPartsMerge ()
	{
		Round (10, 2);
		Bot hunter = PlaceBot (0, 40, 100, 100);
		PlaceBot (1, 10, 110, 100, true);
		NextRandom (v => v >= 0.2f);
		Do ("wait 0.1");
		Assert.Equal (2, main.bot_parts [0].Count);
		Do ("wait 3");
		Assert.Equal (new[] { hunter }, main.bot_parts [0]);
	}
}
