/*
 * Spawns a bullet prefab here and passes it this point's rotation, a speed and the shooter.
 */
using UnityEngine;

public class ShootPoint : MonoBehaviour
{
    [SerializeField]
    GameObject bullet;
    public void Shoot(GameObject parent, float bulletSpeed)
    {
        // The clone keeps the prefab's rotation, and this point's rotation goes to SetShoot
        // separately.
        Instantiate(bullet, transform.position, bullet.transform.rotation).GetComponent<BulletBehaviour>().SetShoot(transform.rotation, bulletSpeed, parent);
    }
}
