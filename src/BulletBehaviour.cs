/*
 * Moves an enemy bullet along its own forward axis, and a non-projectile contact destroys it. If
 * the bullet meets a dashing player, it turns red and flips to homing back on the object that
 * fired it. A player who isn't dashing is knocked back with a zero direction instead.
 */
using UnityEngine;

public class BulletBehaviour : MonoBehaviour
{
    private Vector2 direction = Vector2.zero;
    private float speed;
    private GameObject father;
    private bool rebound = false;

    void Update()
    {
        if(!rebound)
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }
        else
        {
            // Once rebounded, the bullet chases the creator's current position each frame and is
            // destroyed when the creator is inactive, as an enemy becomes when EnemyHealth kills
            // it.
            transform.position = Vector3.MoveTowards(transform.position, father.transform.position, (speed * Time.deltaTime));
            if(!father.active)
            {
                Destroy(gameObject);
            }
        }
    }

    public void SetShoot(Quaternion bulletRotation, float proyectileSpeed, GameObject creator)
    {
        this.transform.rotation = bulletRotation;
        speed = proyectileSpeed;
        father = creator;
    }
    private void OnTriggerEnter(Collider other)
    {
        if(!other.gameObject.CompareTag("Proyectile"))
        {
            if(other.gameObject.CompareTag("Player"))
            {
                if(other.GetComponent<PlayerController>().dashing)
                {
                    rebound = true;
                    this.GetComponent<MeshRenderer>().material.color = Color.red;
                }
                else
                {
                    other.gameObject.GetComponent<PlayerController>().KnockBack(Vector2.zero);
                }
            }
            // A bullet that has not rebounded dies on any non-projectile contact. A rebounded one,
            // including one that rebounded on this very contact, passes through everything except
            // an Enemy, which takes 3 damage.
            if(!rebound)
            {
                Destroy(gameObject);
            }
            else if (other.gameObject.CompareTag("Enemy"))
            {
                other.GetComponent<EnemyHealth>().Damage(3);
                Destroy(gameObject);
            }
        }
    }
}
