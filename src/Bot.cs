/*
 * Drives one computer-controlled cell. Init sets its look and mass, registers it in
 * main.bot_parts[number], starts its timers and subscribes to trigger events on its body and on
 * two detector children. The detector fills lists of nearby food, prey and threats by mass ratio
 * against main.k_size_eat; crt_Eater picks the nearest of each every 0.3 s, and Update flees a
 * threat first, else chases prey, else heads for food, staying inside the map edges. Parts of a
 * split opponent share a number, and clones steer by the targets of main.spawn.bot_list[number].
 * Two seconds after a split, a clone can merge back into a same-number part it touches.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// A computer opponent or one of its split parts. All parts of one opponent share the same number
/// and are listed in main.bot_parts[number].
/// </summary>
public class Bot : MonoBehaviour
{
    /// <summary>
    /// Cached controller set in Init; every handler and coroutine reads it, so nothing else works
    /// before Init runs.
    /// </summary>
    private MainController main;
    /// <summary>
    /// Reactive mass; each change rescales the transform through the subscription made in Init.
    /// </summary>
    public IntReactiveProperty mass;
    /// <summary>
    /// Child whose CircleCollider2D trigger sees nearby food, bots and the player and feeds the
    /// three target lists.
    /// </summary>
    public GameObject detector;
    /// <summary>
    /// Child trigger that only decides whether to split off a part toward a bot or the player.
    /// </summary>
    public GameObject detector_jump;
    public TextMesh text;
    /// <summary>
    /// Behaviour flags read by Update in priority order: fleeing beats attacking, which beats
    /// eating.
    /// </summary>
    [SerializeField]
    private bool is_eater;
    [SerializeField]
    private bool is_atack;
    [SerializeField]
    private bool is_runner;
    /// <summary>
    /// Food currently inside the detector; emptied by ResetAI and refilled when the detector
    /// collider is re-enabled.
    /// </summary>
    [SerializeField]
    private List<Food> food_list;
    public List<GameObject> runner_list;
    public List<GameObject> atack_list;
    public Food food_target;
    public GameObject atack_target;
    public GameObject runner_target;
    /// <summary>
    /// Opponent id shared by every part; it indexes main.bot_parts and main.spawn.bot_list.
    /// </summary>
    public int number;
    [HideInInspector]
    public SpriteRenderer sprite_renderer;
    public MeshRenderer cube_mesh;
    /// <summary>
    /// For a clone, the part it split from; during a merge it is repointed to the part it touched.
    /// </summary>
    public Bot bot_for_separation;
    /// <summary>
    /// False for two seconds after a split, then true once merging is allowed.
    /// </summary>
    public bool is_time_connect;
    /// <summary>
    /// Clones keep the look copied by Separation and follow the targets of
    /// main.spawn.bot_list[number] instead of their own.
    /// </summary>
    public bool is_clone;

    /// <summary>
    /// Normally 1; crt_AddForceImpulse raises it briefly, and MoveTo uses sqrt(speed / mass), so
    /// heavier cells move slower.
    /// </summary>
    public float speed = 1;
    /// <summary>
    /// Mass at which scale is 0.4; respawns and the size formula are relative to it.
    /// </summary>
    public int start_mass = 10;

    /// <summary>
    /// Turning this collider off and on again makes overlapping objects enter the detector anew,
    /// which is how cleared lists are refilled.
    /// </summary>
    private CircleCollider2D coll_detect;

    /// <summary>
    /// Position sampled by crt_CheckPosition to spot a cell that barely moves.
    /// </summary>
    private Vector3 old_position;
    private float x_pos, y_pos;

    /// <summary>
    /// Must run once per instance before anything else; needs main.bot_parts[num] to exist and
    /// main.spawn.food_list to hold at least one item.
    /// </summary>
    public void Init(int num)
    {
        main = MainController.Instance;
        number = num;
        sprite_renderer = GetComponent<SpriteRenderer>();
        // Non-clones take a random skin 70% of the time and a plain sprite with a random colour
        // otherwise; clones skip both because Separation copies the parent's look.
        if (Random.value <= 0.7f && !is_clone)
        {
            int col = Random.Range(0, main.skins_color_list.Count);
            sprite_renderer.color = Color.white;
            sprite_renderer.sprite = main.skins_sprite_list[col];
            cube_mesh.material.color = main.skins_color_list[col];
        }
        else if (!is_clone)
        {
            int col = Random.Range(0, main.color_list.Count);
            sprite_renderer.sprite = main.skins_sprite_list[10];
            sprite_renderer.color = Color.white;
            cube_mesh.material.color = main.color_list[col];
        }
        
        mass.Value = start_mass;

        food_list = new List<Food>();
        runner_list = new List<GameObject>();
        atack_list = new List<GameObject>();

        //Detection
        coll_detect = detector.GetComponent<CircleCollider2D>();

        main.bot_parts[number].Add(this);

        StartCoroutine(crt_Diet());
        StartCoroutine(crt_Eater());
        StartCoroutine(crt_CheckPosition());

        text.GetComponent<Renderer>().sortingOrder = 15;
        // Touching food with the body eats it: the food is hidden through its Active setter, mass
        // grows by 1, and the food, prey and threat lists are rebuilt by toggling the detector;
        // the attack and flee flags are left as they are.
        gameObject.OnTriggerEnter2DAsObservable().Subscribe(coll =>
        {
            if (coll.gameObject.tag == "food")
            {
                Food fo = coll.GetComponent<Food>();
                fo.Active = false;
                food_list.Remove(fo);
                mass.Value += 1;

                is_eater = false;

                food_list.Clear(); atack_list.Clear(); runner_list.Clear();
                runner_target = null; atack_target = null;
                coll_detect.enabled = false; coll_detect.enabled = true;
            }
        }).AddTo(this);

        // Scale is 0.4 * sqrt(mass / start_mass), so area tracks mass: mass 40 with start_mass 10
        // gives 0.4 * 2 = 0.8.
        mass.Subscribe(value =>
        {
            transform.localScale = Vector3.one * 0.4f * Mathf.Sqrt(mass.Value * 1f / start_mass);
        }).AddTo(this);
        // Another cell is prey when this mass divided by its mass reaches k_size_eat, and a threat
        // when the inverse does; masses 50 and 30 give a ratio of about 1.67. Parts with the same
        // number are ignored, but the player has no such check.
        detector.OnTriggerEnter2DAsObservable().Subscribe(coll =>
        {
            if (coll.gameObject.tag == "food")
            {
                food_list.Add(coll.gameObject.GetComponent<Food>());
            }
            if (coll.gameObject.tag == "bot")
            {
                Bot bot = coll.GetComponent<Bot>();
                if (!main.bot_parts[number].Exists(b => b == bot) && mass.Value * 1f / bot.mass.Value >= main.k_size_eat)
                {
                    atack_list.Add(coll.gameObject);
                    is_atack = true;
                }
                if (!main.bot_parts[number].Exists(b => b == bot) && bot.mass.Value * 1f / mass.Value >= main.k_size_eat)
                {
                    runner_list.Add(coll.gameObject);
                    is_runner = true;
                }
            }
            if (coll.gameObject.tag == "player")
            {
                Player p = coll.GetComponent<Player>();
                if (mass.Value * 1f / p.mass.Value >= main.k_size_eat)
                {
                    atack_list.Add(coll.gameObject);
                    is_atack = true;
                }
                if (p.mass.Value * 1f / mass.Value >= main.k_size_eat)
                {
                    runner_list.Add(coll.gameObject);
                    is_runner = true;
                }
            }
        }).AddTo(this);
        // Leaving the detector removes the object from the lists; whenever a ratio test fails at
        // exit, the whole AI state is reset, which also re-fires enter events for what is still in
        // range.
        detector.OnTriggerExit2DAsObservable().Subscribe(coll =>
        {
            if (coll.gameObject.tag == "food")
            {
                food_list.Remove(coll.gameObject.GetComponent<Food>());
            }
            if (coll.gameObject.tag == "bot")
            {
                Bot bot = coll.GetComponent<Bot>();
                if (mass.Value * 1f / bot.mass.Value >= main.k_size_eat)
                {
                    atack_list.Remove(coll.gameObject);
                    is_atack = false;
                }
                else
                {
                    ResetAI();
                }
                if (bot.mass.Value * 1f / mass.Value >= main.k_size_eat)
                {
                    runner_list.Remove(coll.gameObject);
                    is_runner = false;
                }
                else
                {
                    ResetAI();
                }
            }
            if (coll.gameObject.tag == "player")
            {
                Player p = coll.GetComponent<Player>();
                if (mass.Value * 1f / p.mass.Value >= main.k_size_eat)
                {
                    atack_list.Remove(coll.gameObject);
                    is_atack = false;
                }
                else
                {
                    ResetAI();
                }
                if (p.mass.Value * 1f / mass.Value >= main.k_size_eat)
                {
                    runner_list.Remove(coll.gameObject);
                    is_runner = false;
                }
                else
                {
                    ResetAI();
                }
            }
        }).AddTo(this);


        
        // Splits toward a target when half this mass still beats it, mass is at least three times
        // start_mass and an 80% roll passes; with start_mass 10, mass 60 against 20 gives a half
        // ratio of 1.5. Once max_count_part parts exist no split happens, but the attack flag is
        // still set.
        detector_jump.OnTriggerEnter2DAsObservable().Subscribe(coll =>
        {
            if(coll.gameObject.tag == "bot")
            {
                Bot bot = coll.GetComponent<Bot>();
                if (mass.Value * 0.5f / bot.mass.Value >= main.k_size_eat && mass.Value >= 3 * start_mass && Random.value >= 0.2f)
                {
                    if (main.bot_parts[number].Count < main.max_count_part) Separation();
                    is_atack = true;
                }
            }
            if (coll.gameObject.tag == "player")
            {
                Player p = coll.GetComponent<Player>();
                if (mass.Value * 0.5f / p.mass.Value >= main.k_size_eat && mass.Value >= 3 * start_mass && Random.value >= 0.2f)
                {
                    if (main.bot_parts[number].Count < main.max_count_part) Separation();
                    is_atack = true;
                }
            }
        }).AddTo(this);


        // Eats another opponent's part, or a living player, once the centres are within the bigger
        // radius minus half the smaller radius: widths 4 and 2 give 2 - 0.5 = 1.5. The victim's
        // whole mass is added.
        gameObject.OnTriggerStay2DAsObservable().Subscribe(coll =>
        {
            if(coll.gameObject.tag == "bot")
            {
                Bot bot = coll.GetComponent<Bot>();

                if(number != bot.number && mass.Value * 1f / bot.mass.Value >= main.k_size_eat)
                {
                    float size_smaller = bot.sprite_renderer.bounds.size.x, size_bigger = sprite_renderer.bounds.size.x;
                    if (Vector3.Distance(transform.position, coll.gameObject.transform.position) <= size_bigger / 2 - size_smaller / 4)
                    {
                        mass.Value += bot.mass.Value;
                        bot.Die();
                        ResetAI();
                    }
                }
            }
            if (coll.gameObject.tag == "player")
            {
                Player p = coll.GetComponent<Player>();
                
                if (mass.Value * 1f / p.mass.Value >= main.k_size_eat && !p.is_dead)
                {
                    float size_smaller = p.sprite_renderer.bounds.size.x, size_bigger = sprite_renderer.bounds.size.x;
                    if (Vector3.Distance(transform.position, coll.gameObject.transform.position) <= size_bigger / 2 - size_smaller / 4)
                    {
                        mass.Value += p.mass.Value;
                        ResetAI();
                        p.Die();
                    }
                }
            }
        }).AddTo(this);


        // Gives Update a non-null food target before crt_Eater first runs.
        food_target = main.spawn.food_list[0];
    }

    /// <summary>
    /// Drops every flag, list and target, then re-enables the detector so current neighbours are
    /// classified again with the latest masses.
    /// </summary>
    public void ResetAI()
    {
        is_atack = false; is_runner = false; is_eater = false;
        food_list.Clear(); atack_list.Clear(); runner_list.Clear();
        runner_target = null; atack_target = null;
        coll_detect.enabled = false; coll_detect.enabled = true;
    }

    /// <summary>
    /// Splits this cell in two, keeping both halves registered under the same number.
    /// </summary>
    public void Separation()
    {
        // Instantiate copies the whole object, so the copy's Init registers it, starts its own
        // coroutines and subscriptions, and may roll a random look that the colour and sprite
        // copies below overwrite.
        GameObject go = Instantiate(gameObject);
        Bot part2 = go.GetComponent<Bot>();
        part2.Init(number);
        part2.sprite_renderer.color = sprite_renderer.color;
        part2.is_clone = true;
        part2.bot_for_separation = this;
        part2.speed = 1;
        // Integer halving: mass 45 leaves 22 here and 22 in the copy, losing one unit.
        mass.Value = mass.Value / 2;
        part2.mass.Value = mass.Value;
        part2.is_atack = true;
        part2.gameObject.GetComponent<Rigidbody2D>().mass = 1;
        part2.sprite_renderer.color = sprite_renderer.color;
        part2.sprite_renderer.sprite = sprite_renderer.sprite;
        part2.cube_mesh.material.color = cube_mesh.material.color;
        // Started on the copy, so the merge timer stops if the copy is destroyed.
        part2.StartCoroutine(part2.crt_TimerSeparation());

        // The original gets the short speed burst.
        StartCoroutine(crt_AddForceImpulse());
    }

    /// <summary>
    /// Waits two seconds, then lets this clone merge into a same-number part it overlaps.
    /// </summary>
    public IEnumerator crt_TimerSeparation()
    {
        is_time_connect = false;
        yield return new WaitForSeconds(2);
        is_time_connect = true;
        gameObject.OnTriggerStay2DAsObservable().Subscribe(coll =>
        {
            if(coll.tag == "bot" && is_clone)
            {
                bot_for_separation = coll.gameObject.GetComponent<Bot>();
                if (number == bot_for_separation.number)
                {
                    // Skips the part that names this one as its own partner, so two parts do not
                    // merge into each other.
                    if (bot_for_separation.bot_for_separation == this) return;

                    
                    // Ends the merge: this part stops colliding, leaves the registry, hands all
                    // its mass to the touched part and is then hidden and destroyed.
                    bot_for_separation.is_clone = false;
                    GetComponent<Collider2D>().enabled = false;
                    main.bot_parts[number].Remove(this);
                    if (bot_for_separation != null)
                    {
                        bot_for_separation.mass.Value += mass.Value;
                        mass.Value = 0;
                    }                        
                    else
                        bot_for_separation = main.bot_parts[number][0];
                    // Every active bot chasing or fleeing this part drops its targets, so nothing
                    // keeps following a hidden object.
                    List<Bot> all_bots = new List<Bot>(FindObjectsOfType<Bot>());
                    foreach(Bot bot in all_bots)
                    {
                        if(bot.atack_target == this.gameObject || bot.runner_target == this.gameObject)
                        {
                            bot.ResetAI();
                            bot.atack_target = null;
                            bot.runner_target = null;
                        }
                        
                    }
                    // The receiving part stays a clone unless it is the head of the list.
                    if(bot_for_separation != main.bot_parts[number][0])
                        bot_for_separation.is_clone = true;
                    HideAndDestroy(gameObject);
                }
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Deactivating at once stops collisions and rendering; destruction follows one second later.
    /// </summary>
    private void HideAndDestroy(GameObject gm)
    {
        gm.SetActive(false);
        Destroy(gm, 1);
    }

    IEnumerator crt_AddForceImpulse()
    {
        // Speed burst of 60 * (mass / start_mass)^(2/3) for 0.25 s: mass 80 with start_mass 10
        // gives 60 * 4 = 240.
        speed = 60 * Mathf.Pow(mass.Value * 1f / start_mass, 2 / 3f);

        yield return new WaitForSeconds(0.25f);

        speed = 1;
    }

    /// <summary>
    /// Every four seconds, a cell that moved 2 units or less has its AI reset.
    /// </summary>
    IEnumerator crt_CheckPosition()
    {
        while(true)
        {
            old_position = transform.position;

            yield return new WaitForSeconds(4);

            if (Vector3.Distance(old_position, transform.position) <= 2) ResetAI();  
        }
    }

    /// <summary>
    /// A lone part respawns instead of being removed, so the last part of an opponent stays in
    /// play.
    /// </summary>
    public void Die()
    {
        if(main.bot_parts[number].Count <= 1)
        {
            // Random point anywhere on the map; the border margin applies only on the next move.
            transform.position = new Vector3(Random.value * MainController.Instance.size_game_map, Random.value * MainController.Instance.size_game_map, 0);
            mass.Value = start_mass;
            // One time in five, when at least player mass / 20 units from the player, the new mass
            // is random from 10 up to just below twice the player's mass.
            if(Random.value < 0.2f && Vector3.Distance(gameObject.transform.position, main.player.gameObject.transform.position) >= main.player.mass.Value / 20)
            {
                mass.Value = Random.Range(10, main.player.mass.Value * 2);
                print(mass.Value);
            }
            ResetAI();
        }
        else
        {
            // Removing the head promotes the next part into main.spawn.bot_list[number] and points
            // all parts at it, so the clones keep a leader to follow.
            if(main.bot_parts[number].IndexOf(this) == 0)
            {
                main.spawn.bot_list[number] = main.bot_parts[number][1];
                main.spawn.bot_list[number].is_time_connect = false;
                main.spawn.bot_list[number].is_clone = false;
                foreach (Bot bot in main.bot_parts[number])
                {
                    bot.bot_for_separation = main.spawn.bot_list[number];
                }
            }        
            main.bot_parts[number].Remove(this);
            HideAndDestroy(gameObject);
        }
        


    }

    /// <summary>
    /// Every four seconds a cell heavier than start_mass loses mass / 30 in integer steps: 90 drops
    /// to 87, while 11 to 29 lose nothing.
    /// </summary>
    IEnumerator crt_Diet()
    {
        while(true)
        {
            yield return new WaitForSeconds(4);

            if (mass.Value > start_mass) mass.Value -= mass.Value/30;
        }
    }

    /// <summary>
    /// Every 0.3 s re-toggles the detector, then picks the nearest food, prey and threat within 100
    /// units.
    /// </summary>
    IEnumerator crt_Eater()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.3f);

            float min_distance = 100;
            int num_min = 0;
            coll_detect.enabled = false; coll_detect.enabled = true;

            for (int i = 0; i < food_list.Count; ++i)
            {
                float distance = Vector3.Distance(food_list[i].gameObject.transform.position, transform.position);
                if (distance < min_distance) { num_min = i; min_distance = distance; }
            }
            // If the food list is empty or its nearest item is inactive, falls back to the first
            // active food in the global pool.
            if (food_list.Count > num_min && food_list[num_min].Active)
            {
                food_target = food_list[num_min];
                is_eater = true;
            }
            else
            {
                food_target = MainController.Instance.spawn.food_list.Find(food => food.Active);
                is_eater = true;
            }


            min_distance = 100;
            num_min = 0;

            // Destroyed entries are skipped; if none lies within 100 units, index 0 is still
            // chosen as long as the list is not empty.
            for (int i = 0; i < atack_list.Count; ++i)
            {
                if (atack_list[i].Equals(null)) continue;
                float distance = Vector3.Distance(atack_list[i].transform.position, transform.position);
                if (distance < min_distance) { num_min = i; min_distance = distance; }
            }
            if (atack_list.Count > num_min)
            {
                atack_target = atack_list[num_min];
                is_atack = true;
            }
            else
            {
                // With no prey, a random opponent's head becomes the target but attacking is
                // switched off, so only the reference is kept.
                atack_target = MainController.Instance.spawn.bot_list[Random.Range(0, main.count_bot)].gameObject;
                is_atack = false;
            }

            min_distance = 100;
            num_min = 0;

            for (int i = 0; i < runner_list.Count; ++i)
            {
                if (runner_list[i].Equals(null)) continue;
                float distance = Vector3.Distance(runner_list[i].transform.position, transform.position);
                if (distance < min_distance) { num_min = i; min_distance = distance; }
            }
            if (runner_list.Count > num_min)
            {
                runner_target = runner_list[num_min];
                is_runner = true;
            }
            else
            {
                runner_target = MainController.Instance.spawn.bot_list[Random.Range(0, main.count_bot)].gameObject;
                is_runner = false;
            }
        }
    }

    /// <summary>
    /// Step per frame is (0.1 + 0.65 * sqrt(speed / mass)) * 40 * deltaTime; speed 1 and mass 25
    /// give 0.23 * 40 = 9.2 units per second. The position is then clamped delta_granica_polya
    /// inside each map edge, with z set to 0.
    /// </summary>
    private void MoveTo(Vector3 v3)
    {
        Vector3 direction = Vector3.Normalize(v3 - transform.position);
        float speed_tick = (0.1f + Mathf.Sqrt(speed / mass.Value) * 0.65f) * 40 * Time.deltaTime;
        Vector3 velocity = new Vector3(direction.x, direction.y, 0);
        transform.Translate(velocity * speed_tick);

        x_pos = Mathf.Clamp(transform.position.x, main.delta_granica_polya, MainController.Instance.size_game_map - main.delta_granica_polya);
        y_pos = Mathf.Clamp(transform.position.y, main.delta_granica_polya, MainController.Instance.size_game_map - main.delta_granica_polya);
        transform.position = new Vector3(x_pos, y_pos, 0);
    }

    /// <summary>
    /// Same step and clamp as MoveTo, but pointing away from the given position.
    /// </summary>
    private void MoveOut(Vector3 v3)
    {
        Vector3 direction = Vector3.Normalize(transform.position - v3);
        float speed_tick = (0.1f + Mathf.Sqrt(speed / mass.Value) * 0.65f) * 40 * Time.deltaTime;
        Vector3 velocity = new Vector3(direction.x, direction.y, 0);
        transform.Translate(velocity * speed_tick);

        x_pos = Mathf.Clamp(transform.position.x, main.delta_granica_polya, MainController.Instance.size_game_map - main.delta_granica_polya);
        y_pos = Mathf.Clamp(transform.position.y, main.delta_granica_polya, MainController.Instance.size_game_map - main.delta_granica_polya);
        transform.position = new Vector3(x_pos, y_pos, 0);
    }


    /// <summary>
    /// Clones steer by the head's flee, attack and food targets, so the parts of one opponent move
    /// together; a flag is dropped when its target is gone.
    /// </summary>
    void Update()
    {
        if (is_runner)
        {
            if (!is_clone)
            {
                if (runner_target != null)
                {
                    MoveOut(runner_target.transform.position); 
                }
                else
                {
                    is_runner = false;
                }
            }
            else
            {
                if (main.spawn.bot_list[number].runner_target != null)
                {
                    MoveOut(main.spawn.bot_list[number].runner_target.transform.position);
                }
                else
                {
                    is_runner = false;
                }
            }
        }
        else if (is_atack)
        {
            if (!is_clone)
            {                
                if (main.spawn.bot_list[number].atack_target != null)
                {
                    MoveTo(atack_target.transform.position);
                }
                else
                {
                    is_atack = false;
                }
                
            }
            else
            {
                if (main.spawn.bot_list[number].atack_target != null)
                {
                    MoveTo(main.spawn.bot_list[number].atack_target.transform.position);
                }
                else
                {
                    is_atack = false;
                }
            }           
            
        }else if (is_eater)
        {
            if (!is_clone)
            {
                if (food_target.gameObject != null)
                {
                    MoveTo(food_target.gameObject.transform.position);
                }
            }
            else
            {
                if (main.spawn.bot_list[number].food_target.gameObject != null)
                {
                    MoveTo(main.spawn.bot_list[number].food_target.gameObject.transform.position);
                }
            }            
        }
    }

}
