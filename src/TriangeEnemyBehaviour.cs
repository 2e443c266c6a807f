/*
 * Chasing enemy. On enable it picks a target player, and each frame it moves straight toward that
 * target at speed units per second while turning its forward toward it. Touching a player knocks
 * them back along its forward direction. Start records its spawn position in its Room so
 * Room.DeactivateRoom can put it back.
 */
using UnityEngine;

public class TriangeEnemyBehaviour : MonoBehaviour
{
    [SerializeField]
    private float speed = 20;
    [SerializeField]
    private GameObject objectivePlayer;
    [SerializeField]
    private Room m_Room;
    private void Start()
    {
        m_Room.originalEnemiesPosition.Add(transform.position);
    }

    void Update()
    {
        Movement();
    }

    private void Movement()
    {
        // Without a target, for example when no player had registered at enable, the enemy stands
        // still.
        if(objectivePlayer != null)
        {
            float step = speed * Time.deltaTime;
            
            // MoveTowards stops exactly on the target instead of overshooting it.
            transform.position = Vector3.MoveTowards(transform.position, objectivePlayer.transform.position, step);
            
            LookAtObjective();
        }
    }

    void LookAtObjective()
    {
        Vector3 targetDirection = objectivePlayer.transform.position - transform.position;
        float step = speed * Time.deltaTime;

        // The turn is capped at speed·deltaTime radians per frame, about 0.33 rad with speed 20 at
        // 60 fps, so the enemy swings round quickly but not instantly.
        Vector3 newDirection = Vector3.RotateTowards(transform.forward, targetDirection, step, 0.0f);
        transform.rotation = Quaternion.LookRotation(newDirection);
    }

    void SetObjective()
    {
        if(MySceneManager.instance.players.Count > 0)
        {
            // The starting distance of -1 lets any active player win, so if player 0 is inactive
            // the first active later player is taken. A farther active player replaces the choice,
            // so with players 4 and 9 units away the target is the one at 9. With none active the
            // previous target stays.
            float distance = -1;
            for (int i = 0; i < MySceneManager.instance.players.Count; i++)
            {
                if(i == 0)
                {
                    if(MySceneManager.instance.players[i].gameObject.active)
                    {
                        objectivePlayer = MySceneManager.instance.players[i].gameObject;
                        distance = Vector3.Distance(objectivePlayer.transform.position, this.transform.position);
                    }
                }
                else
                {
                    if(MySceneManager.instance.players[i].gameObject.active && Vector3.Distance(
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
        if(collision.gameObject.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<PlayerController>().KnockBack(new Vector2(this.transform.forward.x, 
                                                                                         this.transform.forward.z));
        }
    }

    private void OnEnable()
    {
        // Targeting is skipped when MySceneManager has not set its instance yet or no player has
        // registered.
        if(MySceneManager.instance != null && MySceneManager.instance.players.Count > 0)
        {
            SetObjective();
        }
    }
}
