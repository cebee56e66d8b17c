/*
 * Follows the player and pulls back as the total mass of all player parts grows, while keeping the
 * UI score at the best total reached. Init needs MainController.Instance.player to exist; both
 * subscriptions poll every frame and fire only on change.
 */
using UniRx;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    private Camera camera;

    private bool is_more_zoom;

    [SerializeField]
    private float start_size = -40;

    public void Init()
    {
        camera = GetComponent<Camera>();
        MainController.Instance.player.transform.ObserveEveryValueChanged(t => t.position).Subscribe(p => 
        {
            // stat_max_mass only rises, so the score text shows the peak total, not the current
            // one.
            int mass = 0;
            foreach (var player in MainController.Instance.player_part)
            {
                mass += player.mass.Value;
            }
            if (mass > MainController.Instance.stat_max_mass)
            {
                MainController.Instance.stat_max_mass = mass;
                MainController.Instance.ui.score_text.text = "Score: " + mass;
            }

            transform.position = new Vector3(p.x, p.y, transform.position.z);
            

        }).AddTo(this);
        MainController.Instance.player.transform.ObserveEveryValueChanged(t => t.localScale).Subscribe(s =>
        {
            int mass = 0;
            foreach (var player in MainController.Instance.player_part)
            {
                mass += player.mass.Value;
            }
            if (mass > MainController.Instance.stat_max_mass)
            {
                MainController.Instance.stat_max_mass = mass;
                MainController.Instance.ui.score_text.text = "Score: " + mass;
            }

            // Depth is start_size - 7.5 * sqrt(total / start_mass): start_size -40, total 40 and a
            // start_mass of 10 would give -40 - 15 = -55.
            transform.position = new Vector3(transform.position.x, transform.position.y, start_size - Mathf.Sqrt(mass * 1.0f / MainController.Instance.player.start_mass) * 7.5f);

        }).AddTo(this);


    }

    void Update()
    {
        
    }
}
