/*
 * Chasing enemy that inflates. On enable it resets its scale and timer and picks a target player,
 * then each frame moves and turns toward that target at speed. After five seconds it also grows,
 * and from an X scale of 500 it damages itself. Touching a player knocks them back along its
 * forward direction, and Start records its spawn position in its Room so Room.DeactivateRoom can
 * put it back.
 */
using UnityEngine;

public class ExplosionEnemyBehaviour : MonoBehaviour
{
    [SerializeField]
    private float speed = 20;
    [SerializeField]
    private float scaleSpeed = 2;
    [SerializeField]
    private Vector3 originalScale;
    [SerializeField]
    private GameObject objectivePlayer;
    [SerializeField]
    private Room m_Room;

    private float counter;

    void Start()
    {
        m_Room.originalEnemiesPosition.Add(transform.position);
    }

    void Update()
    {
        Movement();
        Scale();        
    }
    private void Scale()
    {
        counter += Time.deltaTime;
        if (counter >= 5) 
        {
            // Growth compounds: each frame multiplies the scale by 1 + scaleSpeed·deltaTime, so
            // with scaleSpeed 2 the size grows roughly e² ≈ 7.4 times per second.
            transform.localScale = transform.localScale + transform.localScale * scaleSpeed * Time.deltaTime;
            if (transform.localScale.x >= 500)
            {
                // This deals 3 damage each frame while the enemy stays this large, and it stops
                // once EnemyHealth deactivates the object at zero health.
                this.GetComponent<EnemyHealth>().Damage(3);
            }
        }
    }

    private void Movement()
    {
        if (objectivePlayer != null)
        {
            float step = speed * Time.deltaTime;

            transform.position = Vector3.MoveTowards(transform.position, objectivePlayer.transform.position, step);

            LookAtObjective();
        }
    }

    void LookAtObjective()
    {
        Vector3 targetDirection = objectivePlayer.transform.position - transform.position;
        float step = speed * Time.deltaTime;

        // The turn is capped at speed·deltaTime radians per frame, about 0.33 rad with speed 20 at
        // 60 fps. The zero magnitude change keeps the result a unit vector like forward.
        Vector3 newDirection = Vector3.RotateTowards(transform.forward, targetDirection, step, 0.0f);
        transform.rotation = Quaternion.LookRotation(newDirection);
    }

    void SetObjective()
    {
        if (MySceneManager.instance.players.Count > 0)
        {
            // The starting distance of -1 lets any active player beat it, so if player 0 is
            // inactive the first active later player is taken. Each later active player that is
            // farther replaces the choice, so the target ends as the farthest active player; with
            // players 4 and 9 units away it picks the one at 9. With none active the previous
            // target stays.
            float distance = -1;
            for (int i = 0; i < MySceneManager.instance.players.Count; i++)
            {
                if (i == 0)
                {
                    if (MySceneManager.instance.players[i].gameObject.active)
                    {
                        objectivePlayer = MySceneManager.instance.players[i].gameObject;
                        distance = Vector3.Distance(objectivePlayer.transform.position, this.transform.position);
                    }
                }
                else
                {
                    if (MySceneManager.instance.players[i].gameObject.active && Vector3.Distance(
                        MySceneManager.instance.players[i].gameObject.transform.position, this.transform.position) > distance)
                    {
                        objectivePlayer = MySceneManager.instance.players[i].gameObject;
                        distance = Vector3.Distance(objectivePlayer.transform.position, this.transform.position);
                    }
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<PlayerController>().KnockBack(new Vector2(this.transform.forward.x,
                                                                                         this.transform.forward.z));
        }
    }

    private void OnEnable()
    {
        this.transform.localScale = originalScale;
        counter = 0;
        // Targeting is skipped when MySceneManager has not set its instance yet or no player has
        // registered, which leaves the serialized objectivePlayer in place.
        if (MySceneManager.instance != null && MySceneManager.instance.players.Count > 0)
        {
            SetObjective();
        }
    }
}
