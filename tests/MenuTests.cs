/*
 * Menu tests launch the scene through GameTest and check what the first start saves and shows, the
 * delayed ad, the saved name and the skin shop. They drive it with commands such as coins, skins
 * and skin n, then read PlayerPrefs, MainController fields and the texts under each skin blank's
 * button.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Reads the text on the button of skin blank n, which is a price, Apply or Cancel.
	/// </summary>
	private string SkinButton (int n)
	{
		return main.ui.skin_blank_list [n].Find ("b_button/t_text").GetComponent<Text> ().text;
	}

	private bool CoinIcon (int n)
	{
		return main.ui.skin_blank_list [n].Find ("b_button/i_coin").GetComponent<Image> ().enabled;
	}

	// Job 1.
	[Fact]
	public void LaunchSavesDefaultsShowsMenuBuildsMapAndMayShowAd ()
	{
		Assert.Equal (1, PlayerPrefs.GetInt ("first"));
		Assert.Equal (10, PlayerPrefs.GetInt ("skin"));
		Assert.Equal (0, PlayerPrefs.GetInt ("coin"));
		Assert.Equal (0, PlayerPrefs.GetInt ("openSkin9"));
		Assert.True (PlayerPrefs.HasKey ("name"));
		Assert.Equal ("[menu] name:   coins: 0  skin: skin10", Program.Screen ());

		SpriteRenderer[] sprites = Object.FindObjectsOfType<SpriteRenderer> ();
		Assert.Equal (100, sprites.Count (s => s.sprite.name == "bush"));
		Assert.Equal (4, sprites.Count (s => s.sprite.name == "background"));
		SpriteRenderer tile = main.background_transform.transform.Find ("back01").GetComponent<SpriteRenderer> ();
		Assert.Equal (150, tile.bounds.size.x, 3);
		Assert.Equal ("(75.0, 225.0, 21.0)", tile.transform.position.ToString ());

		// The ad check falls between 6.9 and 7.1 seconds. The seed chosen just before it makes the
		// next draw at most 0.2, so a video ad is printed.
		Do ("wait 6.9");
		NextRandom (v => v <= 0.2f);
		Do ("wait 0.2");
		Assert.Equal ("Ad shown: video\n", Printed ().Replace ("\r", ""));

		// After a fresh launch, a draw above 0.2 means nothing is printed by 7.1 seconds.
		Launch ();
		NextRandom (v => v > 0.2f);
		Do ("wait 7.1");
		Assert.Equal ("", Printed ());
	}

	// Job 2.
	[Fact]
	public void NameIsSavedAndShownAtNextLaunch ()
	{
		Do ("name Ann");
		Assert.Equal ("Ann", PlayerPrefs.GetString ("name"));
		Launch ();
		Assert.Equal ("Ann", main.ui.input_field_name.text);
	}

	// Job 3.
	[Fact]
	public void SkinShopBuysAppliesCancelsAndCloses ()
	{
		// Two rewarded ads give 200 coins, the price of skin 1, so buying it leaves 0 coins and
		// applies the skin at once.
		Do ("coins", "coins", "skins");
		Assert.Equal ("200", SkinButton (1));
		Assert.True (CoinIcon (1));

		Do ("skin 1");
		Assert.Equal (0, main.coin_count);
		Assert.Equal (0, PlayerPrefs.GetInt ("coin"));
		Assert.Equal (1, PlayerPrefs.GetInt ("openSkin1"));
		Assert.Equal (1, PlayerPrefs.GetInt ("skin"));
		Assert.Equal ("Cancel", SkinButton (1));
		Assert.False (CoinIcon (1));
		Assert.Equal ("[menu] name:   coins: 0  skin: skin1", Program.Screen ().Split ('\n') [0]);

		// Choosing the applied skin again cancels it back to skin 10.
		Do ("skin 1");
		Assert.Equal (10, PlayerPrefs.GetInt ("skin"));
		Assert.Equal ("Apply", SkinButton (1));
		Assert.Equal ("skin10", main.ui.skin_selected_image.sprite.name);

		Do ("back");
		Assert.False (main.ui.skins.activeInHierarchy);
	}

	[Fact]
	public void SkinShopOffersAdForTooFewCoinsAndMovesCancelToTheAppliedSkin ()
	{
		// With 0 coins, asking for skin 1 shows a rewarded ad instead. Its 100 coins are short of
		// 200, so nothing is bought.
		Do ("skins", "skin 1");
		Assert.Contains ("Ad shown: rewardedVideo", Printed ());
		Assert.Equal (100, main.coin_count);
		Assert.Equal (0, PlayerPrefs.GetInt ("openSkin1"));
		Assert.Equal (10, main.skin_number);
		Assert.Equal ("200", SkinButton (1));

		Do ("skin 0", "coins", "coins", "skin 1", "skin 0");
		Assert.Equal (0, main.skin_number);
		Assert.Equal ("Cancel", SkinButton (0));
		Assert.Equal ("Apply", SkinButton (1));
	}

	// Job 4.
	[Fact]
	public void RewardedAdGivesHundredCoins ()
	{
		Do ("skins", "coins");
		Assert.Contains ("Ad shown: rewardedVideo", Printed ());
		Assert.Equal (100, PlayerPrefs.GetInt ("coin"));
		Assert.Equal ("100", main.ui.coin_main_text.text);
		Assert.Equal ("100", main.ui.coin_skin_text.text);
	}
}
