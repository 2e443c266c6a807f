/*
 * Player projectile that takes its owner's material and moves each frame by its direction times
 * speed in X and Z. It is destroyed after three seconds or on its first non-projectile contact,
 * and it deals 1 damage when that contact is an Enemy.
 */
using UnityEngine;

public class ProyectileMovement : MonoBehaviour
{
    private Vector2 direction = Vector2.zero;
    private float speed;
    void Start()
    {
        Destroy(gameObject, 3);
    }

    void Update()
    {

        // Translate works in local space, so the direction is applied relative to the rotation the
        // projectile spawned with, which is the player's.
        transform.Translate(new Vector3(direction.x, 0, direction.y) * speed * Time.deltaTime);
    }

    public void SetShoot(Vector2 shootDirection, float proyectileSpeed, int playerIndex)
    {
        gameObject.GetComponent<MeshRenderer>().material = PlayerSpawn.instance.GetPlayerMaterial(playerIndex);
        direction = shootDirection;
        speed = proyectileSpeed;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag("Proyectile"))
        {
            if (other.gameObject.CompareTag("Enemy"))
            {
                other.GetComponent<EnemyHealth>().Damage(1);
            }
            Destroy(gameObject);
        }
    }
}
