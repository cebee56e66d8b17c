/*
 * Sets up and runs one round of the game as a scene-wide singleton. Awake loads saved progress
 * from PlayerPrefs, initialises the UI, shows the menu and tiles the background once. StartGame
 * clears the Bots, Food and Players it finds in the scene, then spawns a fresh player and world in
 * a fixed order. Other scripts reach its settings, statistics and player list through the static
 * Instance. EndGame only clears is_game and shows the result screen; the next StartGame resets the
 * counters. Update adds play time while is_game is true.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; Player, SpawnController, UIController and Pause read settings and state
	/// through it.
	/// </summary>
	public static MainController Instance;

	[Header("Controllers")]
	public MainCamera camera;
	public Player player;
	public SpawnController spawn;
	public UIController ui;

	[Header("Settings")]
	public int count_food;
	public int count_bot;
	/// <summary>
	/// Minimum ratio of a player piece's mass to a bot's mass that lets the piece eat the bot.
	/// </summary>
	public float k_size_eat;
	/// <summary>
	/// Player checks player_part.Count against this before it splits.
	/// </summary>
	public int max_count_part;

	[Header("Background")]
	public GameObject background_transform;
	public GameObject bushPrefab;
	public Sprite background_sprite;
    public int size_game_map;
    public float k_sjatiya_sprite;
    /// <summary>
    /// Margin kept from each map edge; Player clamps positions to the range from this value to
    /// size_game_map minus it.
    /// </summary>
    public float delta_granica_polya;

	/// <summary>
	/// Every live player piece. Player hands main.player and the camera to element 1 when element 0
	/// dies or merges, so the order matters.
	/// </summary>
	public List<Player> player_part;
	/// <summary>
	/// One list per bot, indexed like bot_parts[i] for i below count_bot; rebuilt on every
	/// StartGame.
	/// </summary>
	public List<Bot>[] bot_parts;

	[Header("Game Stat")]
	public bool is_game;
	public int stat_max_mass;
	public int stat_eat_mass;
	public int stat_eat_bot;
	public float stat_time_game;

	public int skin_number;
	public int coin_count;
	public string name_player;

	[Header("Additional resources")]
	public List<Sprite> skins_sprite_list;
	public List<Color> skins_color_list;
	public List<Color> color_list;
	public List<int> cost_skin;

	void Awake()
	{
		// Set before ui.Init, which reads MainController.Instance.
		Instance = this;

		// Must precede ui.Init, which copies name_player, skin_number and coin_count into the
		// menu.
		LoadProgress ();
		ui.Init ();

		ui.menu.SetActive (true);
		ui.OffControlView ();

		GenerateMap ();

		StartCoroutine (crt_showAd ());
	}

	public IEnumerator crt_showAd ()
	{
		yield return new WaitForSeconds (7f);
		// Random.value lies between 0 and 1, so the ad shows on about one call in five.
		if (UnityEngine.Random.value <= 0.2f)
						Ads.Instance.ShowAd ();
	}

	private void LoadProgress()
	{
		// On first launch the defaults are written once: skin 10 means no skin is chosen, and the
		// ten openSkin flags start locked.
		if (!PlayerPrefs.HasKey ("first")) 
		{
			//New Game PREFS
			PlayerPrefs.SetInt ("first", 1);
			PlayerPrefs.SetInt ("skin", 10);
			PlayerPrefs.SetInt ("coin", 0);
			PlayerPrefs.SetString ("name", String.Empty);
			for (int i = 0; i < 10; i++) 
				PlayerPrefs.SetInt ("openSkin" + i, 0);
		}

		skin_number = PlayerPrefs.GetInt ("skin");
		coin_count = PlayerPrefs.GetInt ("coin");
		name_player = PlayerPrefs.GetString ("name");
	}

	public void StartGame()
	{
		stat_max_mass = stat_eat_mass = stat_eat_bot = 0;
		stat_time_game = 0;

		List<Bot> list_bots = new List<Bot> (FindObjectsOfType<Bot> ());
		for (int i = 0; i < list_bots.Count; i++) 
			Destroy (list_bots [i].gameObject);

		List<Food> list_food = new List<Food> (FindObjectsOfType<Food> ());
		for (int i = 0; i < list_food.Count; i++) 
			Destroy (list_food [i].gameObject);

		List<Player> list_player=new List<Player>(FindObjectsOfType<Player>());
		for (int i = 0; i < list_player.Count; i++)
			Destroy (list_player [i].gameObject);
		
		player_part = new List<Player>();
		bot_parts = new List<Bot>[count_bot];
		for (int i = 0; i < bot_parts.Length; i++)
			bot_parts [i] = new List<Bot> ();
		
		// InitPlayer sets player and adds it to the fresh player_part, so it must follow the list
		// reset and come before the colouring below.
		spawn.InitPlayer ();
		// Skin numbers of 10 and up keep the prefab sprite and pick a random colour.
		if (skin_number >= 10) {
			int randomColor = UnityEngine.Random.Range (0, color_list.Count);
			player.cube_mesh.material.color = color_list [randomColor];
		}else{
			player.sprite_renderer.sprite = skins_sprite_list [skin_number];
			player.cube_mesh.material.color = skins_color_list [skin_number];
		}
			
		// Starts in the middle 60% of the map: with size_game_map 1000, x and y fall between 200
		// and 800.
		player.gameObject.transform.position = new Vector3 (
			 UnityEngine.Random.Range (0.2f, 0.8f) * size_game_map,
			 UnityEngine.Random.Range (0.2f, 0.8f) * size_game_map,
			0.0f);

		camera.Init ();
		// spawn.Init measures each bot's distance to player, so it runs after the player has been
		// placed.
		spawn.Init ();

		is_game = true;
		ui.pause.SetActive (false);
		// Pause sets timeScale to 0; resetting it here lets a round started from that state run.
		Time.timeScale = 1;
		ui.VJoystick.GetComponent<VJoystick> ().Reset ();
	}

	public void EndGame()
	{
		is_game = false;

		ui.menu.SetActive (true);
		ui.OffControlView ();

		ui.result.SetActive (true);
		ui.ShowResult ();
		Time.timeScale = 1;
	}

	private void GenerateMap()
	{
		// Example: a sprite 5.12 wide with k_sjatiya_sprite 1 gives size_px 512. A map of 1000
		// then needs 1000 / 512 = 1, plus 1 for the remainder, so 2 tiles per side.
		int size_px = (int)(background_sprite.bounds.size.x * 100 * k_sjatiya_sprite);
		int count_sprites_in_size =
			size_game_map / size_px
				+ (size_game_map % size_px == 0 ? 0 : 1);

		// Continuing the example, each tile covers 500, and k_scale_sprite = 500 / 512 * 100 =
		// about 97.66, which stretches the 5.12-wide sprite to 500.
		float size_real_sprite = (float)size_game_map / count_sprites_in_size;
		float k_scale_sprite =
			size_real_sprite / size_px * 100 * k_sjatiya_sprite;

		for (int i = 0; i < count_sprites_in_size; i++) {
			for (int j = 0; j < count_sprites_in_size; j++) {
				// Tiles are centred half a tile in, so the grid spans 0 to size_game_map on both
				// axes and keeps the background layer's z.
				Vector3 position =
					Vector3.up * (size_real_sprite / 2 + j * size_real_sprite)
				    	+ Vector3.right * (size_real_sprite / 2 + i * size_real_sprite)
				    	+ Vector3.forward * background_transform.transform.position.z;

				GameObject go = PlaceObject (new GameObject (), background_transform, position, k_scale_sprite, "back" + i + j);
				go.AddComponent<SpriteRenderer> ().sprite = background_sprite;
			}
		}

		// 100 bushes at random spots between 7% and 93% of the map, each with a random scale of 3
		// to 5 and a random spin about z.
		for (int i = 0; i < 100; i++) {
			Vector3 position =
				new Vector3 (
					UnityEngine.Random.Range (0.07f, 0.93f) * Instance.size_game_map,
					UnityEngine.Random.Range (0.07f, 0.93f) * Instance.size_game_map,
					background_transform.transform.position.z);

			GameObject go = Instantiate (bushPrefab);
			go.transform.parent = background_transform.transform;
			go.transform.position = position;
			go.transform.localScale = Vector3.one * UnityEngine.Random.Range (3.0f, 5.0f);
			go.transform.rotation = Quaternion.Euler (Vector3.forward * UnityEngine.Random.Range (0f, 360f));
			go.name = "bush_" + i;
		}
	}

	/// <summary>
	/// The given object is only parented, scaled, positioned and renamed; nothing is instantiated.
	/// </summary>
	private GameObject PlaceObject(GameObject go,
		GameObject path_ob, Vector3 position, float scale_k, string name_ob)
	{
		go.transform.parent = path_ob.transform;
		go.transform.localScale = Vector3.one * scale_k;
		go.transform.position = position;
		go.name = name_ob;
		return go;
	}

	void Update()
	{
		// Counts only while a round runs; EndGame stops the clock and StartGame resets it.
		if (is_game) 
			stat_time_game += Time.deltaTime;

		// The screenshot is named after unscaled time, which keeps advancing while timeScale is 0.
		if (Input.GetKeyDown (KeyCode.Tab))
			Application.CaptureScreenshot(string.Format("Screen_{0}.png", Time.unscaledTime.ToString("F1")));
	}
}
