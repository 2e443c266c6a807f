/*
 * Keeps a player's health out of 100, shown at once as the material's alpha. Each Damage removes
 * 25, so the fourth hit deactivates the player and triggers a game-over check, and Heal restores
 * full health and opacity.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerHealth : MonoBehaviour
{
    [SerializeField]
    private float health = 100f;

    public void Damage()
    {
        health -= 25f;

        GetComponent<MeshRenderer>().material.DOFade(health / 100, 0);
        if (health <= 0)
        {
            gameObject.SetActive(false);
            MySceneManager.instance.CheckGameOver();
        }
    }

    public void Heal()
    {
        health = 100;
        GetComponent<MeshRenderer>().material.DOFade(health / 100, 0);
    }
}
