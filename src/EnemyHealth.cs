/*
 * Tracks an enemy's hit points, which are reset each time it is enabled. At zero or below it
 * notifies its Room and deactivates itself.
 */
using UnityEngine;

public class EnemyHealth : MonoBehaviour
{
    [SerializeField]
    private int initialHealthPoints = 3;
    [SerializeField]
    private Room room;
    private int healthPoints;

    public void Damage(int damge)
    {
        healthPoints -= damge;
        if(healthPoints <= 0)
        {
            room.UpdateEnemies();
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Re-enabling the enemy, as Room.ActivateRoom does, restores full health.
        healthPoints = initialHealthPoints;
    }
}
