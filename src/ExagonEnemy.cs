/*
 * Stationary shooter that accumulates elapsed time. Once more than shootFrequency seconds have
 * built up, it fires from every shoot point and resets the timer. Start records its position in
 * its Room, and touching a player knocks them back along this enemy's forward direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExagonEnemy : MonoBehaviour
{
    [SerializeField]
    private float bulletSpeed = 15;
    [SerializeField]
    private float shootFrequency = 0.5f;
    [SerializeField]
    private Room m_Room;
    [SerializeField]
    private List<ShootPoint> shootPoints;

    private float shootTimer;

    void Update()
    {
        shootTimer += Time.deltaTime;
        if (shootTimer > shootFrequency)
        {
            // Setting the timer to zero drops the overshoot, so the real interval runs slightly
            // past shootFrequency, by up to one frame.
            shootTimer = 0;
            for(int i = 0; i < shootPoints.Count; i++)
            {
                shootPoints[i].Shoot(this.gameObject, bulletSpeed);
            }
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
}
