/*
 * Moves the object through the positions list one waypoint at a time at Speed units per second, on
 * the server only, and destroys it after the last waypoint. Each physics step the new pose is sent
 * through NetworkTransform.Teleport, so clients snap to it.
 */
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public class MoveTowardsPositions : NetworkBehaviour
{
    public List<GameObject> positions = new List<GameObject>();
    public float Speed;
    private int positionReached = 0;
    [SerializeField]
    private NetworkTransform networkTransform;

    private void FixedUpdate()
    {
        if (!IsServer) return;

        MoveTowardsNextPosition();

        networkTransform.Teleport(transform.position, transform.rotation,transform.localScale);
    }

    private void MoveTowardsNextPosition()
    {
        // Past the last waypoint, or with an empty list, the object destroys itself.
        if (positionReached >= positions.Count)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 targetPosition = positions[positionReached].transform.position;
        Vector3 nextDestination = (targetPosition - transform.position).normalized;
        transform.Translate(Speed * Time.fixedDeltaTime * nextDestination, Space.World);
        // Arrival is checked after moving, within 0.1 units; at Speed 5 with a 0.02 s step, each
        // move covers 0.1 units.
        if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
        {
            positionReached++;
        }
    }
}
