/*
 * Binds the menu, skin shop, result and in-game screens to MainController's state. Init copies the
 * loaded name, skin and coin count into the menu, so it runs after LoadProgress. The shop tracks
 * ownership in the PlayerPrefs keys openSkin0 to openSkin9 and the chosen skin under skin, where
 * 10 means none is chosen. Buying spends coins; when coins fall short, a rewarded ad can add 100.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class UIController : MonoBehaviour {
	//Component
	private MainController main;
		
	[Header ("Screens")]
	public GameObject menu;
	public GameObject jump_button;
	public GameObject VJoystick;
	public GameObject result;
	public GameObject skins;

	[Header ("Main screen")]
	public Text coin_main_text;
	public Image skin_selected_image;
	public InputField input_field_name;

	[Header ("Result")]
	public Text max_mass;
	public Text sum_mass;
	public Text eat_bot;
	public Text time_game;

	[Header ("Skins")]
	public List<RectTransform> skin_blank_list;
	public Text coin_skin_text;

	[Header ("Game Screen")]
	public GameObject pause;
	public Text score_text;

	public void Init()
	{
		main = MainController.Instance;
		input_field_name.text = main.name_player;
		skin_selected_image.sprite = main.skins_sprite_list [main.skin_number];
		ShowPrefsSettings ();
	}

	public void ShowSkins()
	{
		skins.SetActive (true);
		// Each of the ten blanks shows its price with a coin icon when locked, Apply when owned,
		// or Cancel for the skin in use.
		for (int i = 0; i < 10; i++) {
			skin_blank_list [i].Find ("i_skin").GetComponent<Image> ().sprite = main.skins_sprite_list [i];
			if (PlayerPrefs.GetInt ("openSkin" + i) == 0) {
				skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "" + main.cost_skin [i];
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<Image> ().enabled = true;
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<LayoutElement> ().ignoreLayout = false;
			} else {
				skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "Apply";
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<Image> ().enabled = false;
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<LayoutElement> ().ignoreLayout = true;
				if (i == main.skin_number)
					skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "Cancel";
			}
		}
	}

	public void ButtonSelectSkin(int n)
	{
		// A locked skin is bought if coins suffice, which also selects it; otherwise a rewarded ad
		// for coins is offered.
		if (PlayerPrefs.GetInt ("openSkin" + n) == 0) {
			if (main.coin_count >= main.cost_skin [n]) {
				main.coin_count -= main.cost_skin [n];

				PlayerPrefs.SetInt ("openSkin" + n, 1);
				PlayerPrefs.SetInt ("coin", main.coin_count);
				skin_blank_list [n].Find ("b_button/i_coin").GetComponent<Image> ().enabled = false;
				skin_blank_list [n].Find ("b_button/i_coin").GetComponent<LayoutElement> ().ignoreLayout = true;
				skin_blank_list [n].Find ("b_button/t_text").GetComponent<Text> ().text = "Cancel";
				SelectSkin (n);
			} else {
				AddCoin ();
			}
			// Refreshes both coin labels after either outcome.
			ShowPrefsSettings ();
		} else
			SelectSkin (n);
	}

	private void SelectSkin(int n)
	{
		// Every owned skin's button goes back to Apply before the new choice is marked.
		for (int i = 0; i < 10; i++) {
			if (PlayerPrefs.GetInt ("openSkin" + i) == 1) {
				skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "Apply";
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<Image> ().enabled = false;
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<LayoutElement> ().ignoreLayout = true;
			}
		}

		// Choosing the skin already in use deselects it, storing 10 and showing sprite 10.
		if (main.skin_number != n) {
			skin_blank_list [n].Find ("b_button/t_text").GetComponent<Text> ().text = "Cancel";
			main.skin_number = n;
			PlayerPrefs.SetInt ("skin", n);
			skin_selected_image.sprite = main.skins_sprite_list [n];
		} else {
			main.skin_number = 10;
			PlayerPrefs.SetInt ("skin", 10);
			skin_selected_image.sprite = main.skins_sprite_list [10];
		}
	}

	public void AddCoin()
	{
		// Coins are added only when ShowRewAd returns true.
		if(Ads.Instance.ShowRewAd()) {
			main.coin_count += 100;
			PlayerPrefs.SetInt ("coin", main.coin_count);
			ShowPrefsSettings ();
		}
	}

	public void BackSkin()
	{
		skins.SetActive (false);
	}

	public void ShowResult()
	{
		result.SetActive (true);

		max_mass.text = "" + main.stat_max_mass;
		sum_mass.text = "" + main.stat_eat_mass;
		eat_bot.text = "" + main.stat_eat_bot;
		TimeSpan t = TimeSpan.FromSeconds(main.stat_time_game);
		// Only the minute and second components are shown: 125.7 s gives 02:05.
		time_game.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
	}

	public void ShowPrefsSettings()
	{
		coin_main_text.text = "" + main.coin_count;
		coin_skin_text.text = "" + main.coin_count;
	}

	public void OffControlView()
	{
		jump_button.SetActive (false);
	}

	public void EnterName()
	{
		PlayerPrefs.SetString ("name", input_field_name.text);
	}

	public void ButtonMenu()
	{
		main.ui.pause.SetActive (false);
		// Leaves the round through EndGame, then starts another delayed one-in-five ad chance.
		main.EndGame ();
		main.StartCoroutine (main.crt_showAd ());
	}
	public void PlayButton()
	{
		menu.SetActive (false);
		main.StartGame ();
		// The jump button is shown only after StartGame has built the new round.
		jump_button.SetActive (true);
	}
}
