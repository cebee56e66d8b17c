/*
 * Drives one piece of the player's cell: joystick movement, eating food and smaller bots through
 * 2D triggers, slow mass loss, and splitting into clones that later merge back. The original and
 * each clone call Init, which registers the piece in MainController.player_part and binds UniRx
 * subscriptions tied to the object's lifetime. player_for_separation points each piece at another
 * piece it drifts toward. When a piece dies or merges, references to it are redirected to
 * main.player, and the camera moves to the next piece if the leaving piece was first in the list.
 * Mass sets both the piece's scale and its movement rate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityStandardAssets.CrossPlatformInput;

public class Player : MonoBehaviour {
	//Component
	private MainController main;

	//Data
	public IntReactiveProperty mass;
	public TextMesh text;
	[HideInInspector]public SpriteRenderer sprite_renderer;
	public MeshRenderer cube_mesh;

	/// <summary>
	/// The piece this one is pulled toward in Update; null means no pull.
	/// </summary>
	public Player player_for_separation;
	public bool is_time_connect;
	/// <summary>
	/// Set only on pieces made by Separation; only clones merge into another piece.
	/// </summary>
	public bool is_clone;
	public bool is_dead;

	public float speed = 1f;
	public int start_mass = 10;

	private float x_pos;
	private float y_pos;

	public void Init ()
	{
		main = MainController.Instance;

		gameObject.SetActive (true);
		sprite_renderer = GetComponent<SpriteRenderer> ();

		// Resets mass for both a fresh player and a clone; Separation overwrites the clone's mass
		// right after.
		mass.Value = start_mass;
		speed = 1f;

		StartCoroutine (crt_Diet ());
		main.player_part.Add (this);

		text.GetComponent<Renderer> ().sortingOrder = 15;

		gameObject
			.OnTriggerEnter2DAsObservable ()
				.Subscribe (coll => {
					//eat food
					if (coll.gameObject.tag == "food") {
						// Food is switched off rather than destroyed, so SpawnController can
						// reactivate it later.
						coll.GetComponent<Food> ().Active = false;
						mass.Value += 1;
						main.stat_eat_mass++;
					} 

		}).AddTo (this);

		gameObject
			.OnTriggerStay2DAsObservable ()
				.Subscribe (coll => {
					//eat bot
					if (coll.gameObject.tag == "bot") {
						Bot bot = coll.GetComponent<Bot> ();
						// Example: with k_size_eat 1.25, a piece of mass 50 can eat bots of mass
						// up to 40. The float cast avoids integer division.
						if ((float)mass.Value / bot.mass.Value >= main.k_size_eat) {
							float bot_size = bot.sprite_renderer.bounds.size.x; 
							float player_size = sprite_renderer.bounds.size.x;
							// The bot must also be mostly inside: its centre lies within half this
							// piece's width minus a quarter of the bot's width. This is tested on
							// each stay event, so overlapping alone is not enough.
							if (Vector3.Distance (transform.position, coll.gameObject.transform.position) <= (player_size / 2 - bot_size / 4)) {
								mass.Value += bot.mass.Value;
								main.stat_eat_mass += bot.mass.Value;
								main.stat_eat_bot++;
								bot.Die ();
							}
						}
					}
				}).AddTo (this);

		mass.Subscribe (value => {
				// Scale grows with the square root of mass: mass 40 with start_mass 10 gives 0.4 *
				// 2 = 0.8.
				transform.localScale = Vector3.one * 0.4f * Mathf.Sqrt((float)mass.Value / start_mass);
		}).AddTo(this);

	}

	private IEnumerator crt_Diet()
	{
		while (true) {
			yield return new WaitForSeconds (4.0f);
			// Every 4 s the piece loses a thirtieth, rounded down: 100 drops to 97, and any mass
			// below 30 loses nothing.
			if (mass.Value > start_mass)
				mass.Value -= mass.Value / 30;
				
		}
	}
	
	public void Separation()
	{
		// Instantiate copies this object with its components, and Init registers the copy as a new
		// piece.
		GameObject go = Instantiate (gameObject);
		Player player = go.GetComponent<Player> ();
		player.Init ();
		player.player_for_separation = this;

		player.is_clone = true;

		// Integer halving: mass 31 leaves 15 on each piece, so 1 is lost.
		mass.Value = mass.Value / 2;
		player.mass.Value = mass.Value;

		//chage gameobbject
		go.GetComponent<Rigidbody2D> ().mass = 1;
		// The clone can only merge after its 2 second timer.
		player.StartCoroutine (player.crt_TimerSeparation ());

		// Started on this piece, not the clone, so the original gets the short speed burst.
		StartCoroutine (crt_AddForceImpulse());
	}

	public IEnumerator crt_TimerSeparation()
	{
		is_time_connect = false;
		yield return new WaitForSeconds (2);
		is_time_connect = true;

		// Once the timer ends, the clone folds its mass into the next piece tagged player that it
		// touches.
		gameObject
			.OnTriggerStay2DAsObservable ()
				.Subscribe (coll => {
					if(coll.tag == "player" && is_clone && is_time_connect){
						//set new player
						player_for_separation = coll.gameObject.GetComponent<Player>();
						// If the touched piece is already dying, point at main.player instead and
						// try again on a later stay event.
						if(player_for_separation.is_dead){
							player_for_separation = main.player;
							return;
						}
						// Disabling the collider stops further trigger events, so the mass moves
						// only once.
						GetComponent<Collider2D>().enabled = false;
					
						if(player_for_separation != null){
							player_for_separation.player_for_separation = main.player;
							player_for_separation.mass.Value +=  mass.Value;
							mass.Value = 0;

							if(main.player_part.Count > 0)
								main.player_part.Remove (this);
						}else{
							if(main.player_part.Count > 0)
								player_for_separation = main.player_part[0];
							else{
								main.player_part.Add(this);
								return;
							}
						}

						//switch camera
						if(main.player_part.IndexOf(this) == 0){
							print ("switch cam split");
							main.player = main.player_part[1];
							main.camera.Init();

							main.player.is_time_connect = false;

							//set player for bot
							foreach(Player p_part in main.player_part)
								p_part.player_for_separation = main.player;
						}

						//set player for bot
						foreach(Player p_part in main.player_part)
							if(this == p_part.player_for_separation)
								p_part.player_for_separation = main.player;

						//set for bots
						List<Bot> list_bot = new List<Bot>(FindObjectsOfType<Bot>());
						// Bots chasing or fleeing this piece are retargeted to main.player before
						// it goes away.
						foreach(Bot bot in list_bot)
							if (bot.atack_target == gameObject ||
								bot.runner_target == gameObject) {
								bot.ResetAI();
								bot.atack_target = main.player.gameObject;
								bot.runner_target = main.player.gameObject;
							}

						HideAndDestroy(gameObject);
					}
				}).AddTo (this);
	}

	private void HideAndDestroy(GameObject gm)
	{
		// is_dead lets other pieces skip this one during the second before Destroy runs; the
		// object is hidden at once.
		is_dead = true;
		gm.SetActive (false);
		Destroy (gm, 1.0f);
	}

	private IEnumerator crt_AddForceImpulse()
	{
		// Burst speed grows with mass to the 2/3 power: mass 15 over start_mass 10 gives 60 * 1.31
		// = about 78.6 for 0.25 s.
		speed = 60 * Mathf.Pow ((float)mass.Value / start_mass, 2.0f / 3.0f);
		yield return new WaitForSeconds(0.25f);
		speed = 1.0f;
	}

	public void Die()
	{
		// While other pieces remain, only this piece is removed; the round ends when the last
		// piece dies.
		if (main.player_part.Count > 1) {
			//switch camera
			if (main.player_part.IndexOf (this) == 0) {
				print ("switch cam die");
				main.player = main.player_part [1];
				main.camera.Init ();
				main.player.is_time_connect = false;
				main.player.is_clone = false;

				//set player for bot
				foreach (Player p_part in main.player_part)
					p_part.player_for_separation = main.player;
			}

			//set player for bot
			foreach (Player p_part in main.player_part)
				if (this == p_part.player_for_separation)
					p_part.player_for_separation = main.player;

			main.player_part.Remove (this);
			HideAndDestroy (gameObject);
		} else {
			main.EndGame ();
			HideAndDestroy (gameObject);
			Ads.Instance.ShowAd ();
		}
	}

	private void MoveTo(Vector3 v3, float k)
	{
		Vector3 straight = Vector3.Normalize (v3 - transform.position) * k;
		// The rate falls as mass rises: speed 1 and mass 10 give (0.316 * 0.65 + 0.1) * 40 = about
		// 12.2 units per second, times the weighted direction.
		float rate = Time.deltaTime * (Mathf.Sqrt(speed / mass.Value)*0.65f + 0.1f) * 40;
		Vector3 vec = new Vector3 (straight.x, straight.y, 0);
		transform.Translate (vec * rate);
		x_pos = Mathf.Clamp (transform.position.x,
			main.delta_granica_polya, (MainController.Instance.size_game_map
				- main.delta_granica_polya));
		y_pos = Mathf.Clamp (transform.position.y,
			main.delta_granica_polya, (MainController.Instance.size_game_map
				- main.delta_granica_polya));

		transform.position = new Vector3 (x_pos, y_pos, 0);
	}

	void Update ()
	{
		//MOVE
		float rate = Time.deltaTime * (Mathf.Sqrt(speed / mass.Value)*0.65f + 0.1f) * 40;
		Vector3 vec = new Vector3 (
			CrossPlatformInputManager.GetAxis ("Horizontal"),
			CrossPlatformInputManager.GetAxis ("Vertical"), 0);
		transform.Translate (vec * rate);

		// A light pull of weight 0.05 toward the linked piece applies every frame; the branch
		// below adds a stronger one.
		if (player_for_separation != null)
			MoveTo (player_for_separation.gameObject.transform.position, 0.05f);

		// With the stick idle, a piece farther than 0.5 from its target is pulled at full weight;
		// while steering, a weight of 0.1 is added.
		if (Mathf.Abs (CrossPlatformInputManager.GetAxis ("Horizontal")) <= 0.05f && Mathf.Abs (CrossPlatformInputManager.GetAxis ("Vertical")) <= 0.05f) {
			if (player_for_separation != null && Vector3.Distance (player_for_separation.gameObject.transform.position, transform.position) > 0.5f) 
				MoveTo (player_for_separation.gameObject.transform.position, 1.0f);
		} else {
			if(player_for_separation != null)
				MoveTo (player_for_separation.gameObject.transform.position, 0.1f);
		}

		// Splitting needs at least three times start_mass (30 with the default 10) and fewer
		// pieces than max_count_part.
		if (CrossPlatformInputManager.GetButtonDown ("Jump")
				&& mass.Value >= 3 * start_mass
				&& main.player_part.Count < main.max_count_part)
			Separation ();

		// Clamped again because the joystick move above is not clamped on its own.
		x_pos = Mathf.Clamp (transform.position.x,
			main.delta_granica_polya, (MainController.Instance.size_game_map
				- main.delta_granica_polya));
		y_pos = Mathf.Clamp (transform.position.y,
			main.delta_granica_polya, (MainController.Instance.size_game_map
				- main.delta_granica_polya));

		transform.position = new Vector3 (x_pos, y_pos, 0);
	}
}
