/*
 * Damages the player on contact. A collision with a Player-tagged object calls its
 * HealthScript.Damage with damage, and shows the explosion if this object is tagged Drum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProbesDamage : MonoBehaviour
{
    private GameObject Player;

    public float damage = 5f;

    public GameObject Explosion;

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Set on a hit and cleared by CollisionEnable after two seconds, so a player pressed against
    /// this object takes at most one hit per two seconds.
    /// </summary>
    private bool isCollision;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player" && !isCollision)
        {
            isCollision = true;
            collision.gameObject.GetComponent<HealthScript>().Damage(this.damage);
            if (gameObject.tag.Equals("Drum")) {
                this.Explosion.SetActive(true);
            }
            StartCoroutine(CollisionEnable());
          
        }
    }

    private IEnumerator HideGameObject()
    {
        yield return new WaitForSeconds(3f);
        this.gameObject.SetActive(false);
    }

    private IEnumerator CollisionEnable()
    {
        yield return new WaitForSeconds(2f);
        this.isCollision = false;
    }
}
