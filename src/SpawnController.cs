/*
 * Creates a round's food and bots and keeps the food count topped up. Init needs
 * MainController.player already set, because bot masses depend on the distance to it, so StartGame
 * calls InitPlayer first. Food is recycled by toggling Food.Active rather than being destroyed and
 * re-created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnController : MonoBehaviour {
	//Settings point parent
	public Transform food_transform;
	public Transform bot_transform;

	public List<Food> 	food_list;
	public List<Bot> 	bot_list;

	//Prefabs
	public GameObject food_prefab;
	public GameObject bot_prefab;
	public GameObject botControl_prefab;
	public GameObject player_prefab;

	public void Init()
	{
		//Init list
		food_list 	= new List<Food> ();
		bot_list 	= new List<Bot> ();

		//Spawn food
		for(int i=0; i<MainController.Instance.count_food; i++)
		{
			GameObject go = Instantiate (food_prefab);
			go.transform.parent = food_transform;
			go.transform.localScale = Vector3.one * 3;//scale
			go.name = "food";

			Food food = go.GetComponent<Food> ();
			food_list.Add (food);

			food.Active = true;
		}

		//Spawn bot
		for(int i=0; i<MainController.Instance.count_bot; i++)
		{
			GameObject go = Instantiate (bot_prefab);
			go.transform.parent = bot_transform;
			go.transform.position =  new Vector3(Random.value * MainController.Instance.size_game_map,
													Random.value * MainController.Instance.size_game_map, 
													0);
			go.transform.localScale = Vector3.one * 0.1f;
			go.name = "bot_" + i;

			Bot bot = go.GetComponent<Bot> ();
			bot_list.Add (bot);
			bot.Init (i);

			// About a quarter of the bots spawned at least 30 units from the player get a random
			// mass of 10 to 499, since the integer Random.Range excludes its upper bound.
			if (Random.value < 0.25f && Vector3.Distance(bot.gameObject.transform.position,
				MainController.Instance.player.gameObject.transform.position) >= 30)
				bot.mass.Value = Random.Range (10, 500);
		}

		//Progress food
		StartCoroutine (crt_respawnFood ());
	}

	public void InitPlayer()
	{
		GameObject go = Instantiate (player_prefab);
		go.name = "PlayerP";
		Player player = go.GetComponent<Player> ();
		// The freshly spawned piece becomes main.player, and Init then registers it in
		// player_part.
		MainController.Instance.player = player;
		player.Init ();
	}

	//coroutine
	private IEnumerator crt_respawnFood()
	{
		while (true) {
			yield return new WaitForSeconds (5.0f);
			// Every 5 s, inactive food is reactivated to make up the shortfall from count_food.
			int current_count_food
				= food_list.FindAll (x => x.Active == true).Count;

			List<Food> f_list = food_list.FindAll (x => x.Active == false);

			for (int i = 0; i < MainController.Instance.count_food - current_count_food; i++)
				f_list [i].Active = true;
			
		}
	}
}
