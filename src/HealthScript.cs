using UnityEngine;

/// <summary>
/// The Player's health.
/// </summary>
public class HealthScript : MonoBehaviour
{
    public float health = 100f;

    public void Damage(float amount)
    {
        this.health -= amount;
    }
}
