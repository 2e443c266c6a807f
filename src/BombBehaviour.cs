/*
 * Runs a dropped bomb. ActivateBomb gives it the owning player's material, then a DOTween sequence
 * flashes it red and back in ever shorter steps, and at two seconds Explosion sets the exploding
 * flag, stretches and fades the bomb, and destroys it after 1.5 seconds. A trigger contact damages
 * an Enemy only while that flag is set.
 */
using UnityEngine;
using DG.Tweening;

public class BombBehaviour : MonoBehaviour
{
    Color initialColor;
    MeshRenderer m_MeshRenderer;
    bool exploting = false;
    public void ActivateBomb(int playerIndex)
    {
        m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
        m_MeshRenderer.material = PlayerSpawn.instance.GetPlayerMaterial(playerIndex);
        initialColor = m_MeshRenderer.material.color;

        // The flash steps add up to 0.3+0.3+0.25+0.25+0.2+0.2+0.15+0.15+0.1+0.1 = 2 seconds, so
        // the callback inserted at 2 fires as the last flash ends.
        Sequence seq = DOTween.Sequence()
                    .Append(m_MeshRenderer.material.DOColor(Color.red, 0.3f))
                    .Append(m_MeshRenderer.material.DOColor(initialColor, 0.3f))
                    .Append(m_MeshRenderer.material.DOColor(Color.red, 0.25f))
                    .Append(m_MeshRenderer.material.DOColor(initialColor, 0.25f))
                    .Append(m_MeshRenderer.material.DOColor(Color.red, 0.2f))
                    .Append(m_MeshRenderer.material.DOColor(initialColor, 0.2f))
                    .Append(m_MeshRenderer.material.DOColor(Color.red, 0.15f))
                    .Append(m_MeshRenderer.material.DOColor(initialColor, 0.15f))
                    .Append(m_MeshRenderer.material.DOColor(Color.red, 0.1f))
                    .Append(m_MeshRenderer.material.DOColor(initialColor, 0.1f))
                    .InsertCallback(2, Explosion);
    }

    void Explosion()
    {
        exploting = true;
        // Only X and Y grow, to 200 over one second; Z keeps its scale.
        gameObject.transform.DOScaleX(200, 1f);
        gameObject.transform.DOScaleY(200, 1f);
        gameObject.GetComponent<MeshRenderer>().material.DOFade(0, 1.5f);

        Destroy(gameObject, 1.5f);
    }

    private void OnTriggerEnter(Collider other)
    {
        if(!other.gameObject.CompareTag("Proyectile"))
        {
            if (other.gameObject.CompareTag("Enemy") && exploting)
            {
                other.GetComponent<EnemyHealth>().Damage(3);
                // One enemy hit destroys the bomb at once, which ends the blast early.
                Destroy(gameObject);
            }
        }        
    }
}
