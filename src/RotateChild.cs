/*
 * Spins the child about its own X axis at 15 degrees per second for each unit of the mover's
 * Speed, so faster movers roll faster.
 */
using Unity.Netcode;
using UnityEngine;

public class RotateChild : MonoBehaviour
{
    [SerializeField]
    private GameObject rotatingChild;
    [SerializeField]
    private MoveTowardsPositions parent;

    private void FixedUpdate()
    {
        Rotate();
    }

    private void Rotate()
    {
        rotatingChild.transform.Rotate(Vector3.right, parent.Speed * 15f * Time.fixedDeltaTime);
    }
}
