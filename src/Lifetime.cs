/*
 * Destroys its GameObject after a delay: lifetime seconds from Start, or a new delay whenever
 * SetLifetime is called.
 */
using UnityEngine;

public class Lifetime : MonoBehaviour
{
    public float lifetime = 1.0f;
    private float remainingTime;

    private void Start()
    {
        SetLifetime(lifetime);
    }

    public void SetLifetime(float newLifetime)
    {
        // Cancelling first leaves a single pending destroy, so each call replaces the timer
        // instead of adding another.
        CancelInvoke(nameof(DestroySelf));

        remainingTime = newLifetime;

        Invoke(nameof(DestroySelf), remainingTime);
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }
}
