/*
 * Boss that alternates two attacks. While rotate is set, it spins about Y at 20 degrees per
 * second, firing every shoot point each shootFrequency seconds, and after timeBetweenAttacks
 * seconds it picks the farthest active player and switches. In the second attack it faces that
 * player and fires SpecialShoot at double bullet speed once a second, going back to spinning after
 * three shots. Start records its position in its Room, and touching a player knocks them back.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalBpss : MonoBehaviour
{
    [SerializeField]
    private float bulletSpeed = 15;
    [SerializeField]
    private float shootFrequency = 0.5f;
    [SerializeField]
    private Room m_Room;
    [SerializeField]
    private List<ShootPoint> shootPoints;
    [SerializeField]
    private ShootPoint SpecialShoot;
    [SerializeField]
    private float timeBetweenAttacks = 3f;

    private float shootTimer;
    private bool rotate = true;
    private GameObject objectivePlayer;

    /// <summary>
    /// timer is shared by both attacks. Attack1 counts toward the switch and Attack2 counts between
    /// special shots, and each switch leaves it at zero for the next phase.
    /// </summary>
    private float timer;
    private int shootsCount;

    void Update()
    {
        if(rotate)
        {
            Attack1();
        }
        else
        {
            Attack2();
        }
    }

    void Attack2()
    {
        timer += Time.deltaTime;
        this.transform.LookAt(objectivePlayer.transform);
        if (timer > 1)
        {
            shootsCount++;
            SpecialShoot.Shoot(this.gameObject, bulletSpeed * 2);
            // With the defaults a cycle is 3 seconds of spinning and then about 3 seconds of aimed
            // fire, because the third shot lands just past three seconds.
            timer = 0;
            if(shootsCount >= 3)
            {
                rotate = true;
                shootsCount = 0;
            }
        }

    }

    void Attack1()
    {
        this.transform.eulerAngles = this.transform.eulerAngles + Vector3.up * 20 * Time.deltaTime;
        
        shootTimer += Time.deltaTime;
        // shootTimer is not touched during Attack2, so after a switch back it resumes from its old
        // value.
        if (shootTimer > shootFrequency)
        {
            shootTimer = 0;
            for (int i = 0; i < shootPoints.Count; i++)
            {
                shootPoints[i].Shoot(this.gameObject, bulletSpeed);
            }
        }

        timer += Time.deltaTime;
        if(timer >= timeBetweenAttacks)
        {
            rotate = false;
            SetObjective();
            timer = 0;
        }
    }
    private void Start()
    {
        m_Room.originalEnemiesPosition.Add(transform.position);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<PlayerController>().KnockBack(new Vector2(this.transform.forward.x, this.transform.forward.z));
        }
    }

    void SetObjective()
    {
        if (MySceneManager.instance.players.Count > 0)
        {
            // Same selection as the other chasers: the starting distance of -1 is beaten by any
            // active player, and a farther active player replaces the choice, so the farthest
            // active one is targeted.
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
}
