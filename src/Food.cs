/*
 * Pooled food item whose Active setter both spawns and despawns it. Setting true moves it to a
 * random point within 7% to 93% of the map on x and y, with z from 18 to 20, gives it a random
 * colour and shows it; setting false hides it.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    private bool isActive;

    public bool Active
    {
        get { return isActive; }
        set
        {
            isActive = value;
            if (isActive)
            {           
                transform.position = new Vector3(Random.Range(0.07f, 0.93f) * MainController.Instance.size_game_map, Random.Range(0.07f, 0.93f)*MainController.Instance.size_game_map, Random.Range(18f, 20f));
                GetComponent<SpriteRenderer>().color = MainController.Instance.color_list[Random.Range(0,MainController.Instance.color_list.Count)];
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }          
        }
    }
}
