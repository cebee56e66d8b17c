// The game's scene, built in code: the objects and values that the Unity scene and its prefabs would
// hold. Art is not rebuilt: sprites are blank placeholders of the scene's sizes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>
	/// Empties the running scene, builds it anew and starts it (Awake and OnEnable, as Unity does).
	/// </summary>
	public static void Start ()
	{
		// Clearing also resets started, so the components added while building are not woken until
		// Engine.Start below.
		Engine.Clear ();

		// Eleven sprites of size 10 are made: skin10 goes to the player and bot prefabs, and skin0
		// to skin9 pair with the ten colours and costs set further down.
		List<Sprite> skins = new List<Sprite> ();
		for (int i = 0; i <= 10; i++)
			skins.Add (new Sprite ("skin" + i, 10));

		GameObject food = new GameObject ("food");
		food.tag = "food";
		food.AddComponent<Food> ();
		food.AddComponent<SpriteRenderer> ().sprite = new Sprite ("food", 0.5f);
		// The radius of 0.25 is half the 0.5 sprite width.
		food.AddComponent<CircleCollider2D> ().radius = 0.25f;

		GameObject player = Cell ("player", skins [10]);
		Player player_script = player.AddComponent<Player> ();
		player_script.text = player.transform.Find ("text").GetComponent<TextMesh> ();
		player_script.cube_mesh = player.transform.Find ("cube").GetComponent<MeshRenderer> ();

		GameObject bot = Cell ("bot", skins [10]);
		Bot bot_script = bot.AddComponent<Bot> ();
		bot_script.text = bot.transform.Find ("text").GetComponent<TextMesh> ();
		bot_script.cube_mesh = bot.transform.Find ("cube").GetComponent<MeshRenderer> ();
		// The detectors sit under the bot's Rigidbody2D, so Physics treats them as the same body
		// and never reports them touching their own bot.
		bot_script.detector = Child (bot, "detector");
		bot_script.detector.AddComponent<CircleCollider2D> ().radius = 60;
		bot_script.detector_jump = Child (bot, "detector_jump");
		bot_script.detector_jump.AddComponent<CircleCollider2D> ().radius = 20;

		GameObject bush = new GameObject ("bush");
		bush.AddComponent<SpriteRenderer> ().sprite = new Sprite ("bush", 1);

		// Marking the prefabs as assets removes them from the running objects. Start, Update, Find
		// and physics then skip them, and only their Instantiate copies take part.
		Engine.Asset (food);
		Engine.Asset (player);
		Engine.Asset (bot);
		Engine.Asset (bush);

		GameObject camera = new GameObject ("Main Camera");
		camera.transform.position = new Vector3 (0, 0, -40);
		camera.AddComponent<Camera> ();

		SpawnController spawn = new GameObject ("SpawnController").AddComponent<SpawnController> ();
		spawn.food_transform = new GameObject ("Food").transform;
		spawn.bot_transform = new GameObject ("Bots").transform;
		spawn.food_prefab = food;
		spawn.bot_prefab = bot;
		spawn.player_prefab = player;

		MainController main = new GameObject ("MainController").AddComponent<MainController> ();
		main.camera = camera.AddComponent<MainCamera> ();
		main.spawn = spawn;
		main.ui = UI ();
		main.count_food = 500;
		main.count_bot = 15;
		main.k_size_eat = 1.25f;
		main.max_count_part = 8;
		main.background_transform = new GameObject ("Background");
		main.background_transform.transform.position = new Vector3 (0, 0, 21);
		main.bushPrefab = bush;
		main.background_sprite = new Sprite ("background", 2.56f);
		main.size_game_map = 300;
		main.k_sjatiya_sprite = 1;
		main.delta_granica_polya = 2;
		main.skins_sprite_list = skins;
		for (int i = 0; i < 10; i++) {
			main.skins_color_list.Add (new Color (i / 10f, 1 - i / 10f, 0.5f));
			// Costs rise by 100 per skin: skin0 costs 100 and skin9 costs 1000.
			main.cost_skin.Add (100 * (i + 1));
		}
		for (int i = 0; i < 8; i++)
			main.color_list.Add (new Color (1 - i / 8f, 0.5f, i / 8f));

		new GameObject ("Ads").AddComponent<Ads> ();

		// Objects deactivated in UI are not woken here, and they receive Awake and OnEnable only
		// when later activated.
		Engine.Start ();
	}

	/// <summary>
	/// The tag is also the object name. The radius of 5 is half the size-10 sprite, and the
	/// Rigidbody2D makes this root the body for its child colliders.
	/// </summary>
	private static GameObject Cell (string tag, Sprite sprite)
	{
		GameObject cell = new GameObject (tag);
		cell.tag = tag;
		cell.AddComponent<SpriteRenderer> ().sprite = sprite;
		cell.AddComponent<CircleCollider2D> ().radius = 5;
		cell.AddComponent<Rigidbody2D> ();
		// Scene.Start looks these children up by the names cube and text.
		Child (cell, "cube").AddComponent<MeshRenderer> ();
		GameObject text = Child (cell, "text");
		text.AddComponent<TextMesh> ();
		text.AddComponent<MeshRenderer> ();
		return cell;
	}

	private static GameObject Child (GameObject parent, string name, params Type[] types)
	{
		GameObject child = new GameObject (name, types);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// The canvas: the menu holds the results and the skin shop; the pause screen starts hidden.
	/// </summary>
	private static UIController UI ()
	{
		GameObject canvas = new GameObject ("Canvas");
		UIController ui = canvas.AddComponent<UIController> ();
		ui.menu = Child (canvas, "menu");
		ui.coin_main_text = Child (ui.menu, "coins").AddComponent<Text> ();
		ui.skin_selected_image = Child (ui.menu, "skin").AddComponent<Image> ();
		ui.input_field_name = Child (ui.menu, "name").AddComponent<InputField> ();
		ui.jump_button = Child (canvas, "jump");
		ui.VJoystick = Child (canvas, "joystick");
		ui.VJoystick.AddComponent<VJoystick> ();

		ui.result = Child (ui.menu, "result");
		ui.max_mass = Child (ui.result, "max_mass").AddComponent<Text> ();
		ui.sum_mass = Child (ui.result, "sum_mass").AddComponent<Text> ();
		ui.eat_bot = Child (ui.result, "eat_bot").AddComponent<Text> ();
		ui.time_game = Child (ui.result, "time_game").AddComponent<Text> ();
		ui.result.SetActive (false);

		ui.skins = Child (ui.menu, "skins");
		ui.coin_skin_text = Child (ui.skins, "coins").AddComponent<Text> ();
		for (int i = 0; i < 10; i++) {
			// The RectTransform type is needed for the cast to RectTransform when the blank is
			// added to skin_blank_list.
			GameObject blank = Child (ui.skins, "skin" + i, typeof(RectTransform));
			Child (blank, "i_skin").AddComponent<Image> ();
			GameObject button = Child (blank, "b_button");
			// Program.Screen reads the shop text through this b_button/t_text path.
			Child (button, "t_text").AddComponent<Text> ();
			GameObject coin = Child (button, "i_coin");
			coin.AddComponent<Image> ();
			coin.AddComponent<LayoutElement> ();
			ui.skin_blank_list.Add ((RectTransform)blank.transform);
		}
		ui.skins.SetActive (false);

		// Pause sits under the canvas rather than the menu, so it can show during a round.
		ui.pause = Child (canvas, "pause");
		ui.pause.AddComponent<Pause> ();
		ui.pause.SetActive (false);
		ui.score_text = Child (canvas, "score").AddComponent<Text> ();
		return ui;
	}
}
