using System.Collections;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

/// <summary>
/// Roams between random control points and chases an Objective when set; movement logic runs only
/// on the server.
/// </summary>
public class ThiefAI : NetworkBehaviour
{
    [Header("Config")] 
    public float Speed = 2f;
    public float MinSpeed = 0.5f;
    public float MaxTimeStopped = 2f;
    
    [Header("References")]
    [SerializeField] private NavMeshAgent Agent; // Agente de navegación
    [SerializeField] private SphereCollider DetectionRange; // Rango de detección
    [SerializeField] private SphereCollider AttackRange; // Rango de ataque
    [SerializeField] private Rigidbody rb; // Rigidbody del ladrón
    
    public GameObject Objective; // Objetivo a seguir
    public float Timer; // Tiempo quieto
    public int Index; // Índice del punto de control
    public List<Vector3> ControlPoints; // Puntos de control
    public Vector3 Direction; // Dirección a seguir

    private void Start()
    {
        // Cleared on every peer before the server check, so clients never hold a stale target.
        Objective = null;
        
        if(!IsServer) return;

        Agent.speed = Speed;

        // Needs ControlPoints to be filled before Start; an empty list makes the index lookup
        // throw.
        CambiarPuntoDeControl();
    }

    private void Update()
    {
        if(!IsServer) return;

        Perseguir();
    }

    public void Perseguir()
    {
        if(Objective)
        {
            Direction = Objective.transform.position; 
        }
        // While knocked back the agent is disabled, so setting a destination is skipped.
        if (!isExternalImpulseActive)
            Agent.destination = Direction;

        // Actualizar componentes
        ComprobarDistancia();
        ComprobarTiempoQuieto();
    }

    public void DefinirObjetivo(GameObject objetivo)
    {
        Agent.speed = Speed;
        Objective = objetivo;
    }

    public void ComprobarTiempoQuieto()
    {
        // Time only accumulates while slow; the timer is reset solely by picking a new point, so
        // separate slow spells add up.
        if (Agent.velocity.magnitude < MinSpeed)
        {
            Timer += Time.deltaTime;
        }

        if (Timer >= MaxTimeStopped)
        {
            CambiarPuntoDeControl();
        }
    }

    public void ComprobarDistancia()
    {
        // Arrival only matters when wandering; a chased target is followed until the thief gets
        // stuck.
        if (Objective) return;

        if(Vector3.Distance(transform.position, Direction) <= 1f)
        {
            CambiarPuntoDeControl();
        }
    }

    public void CambiarPuntoDeControl()
    {
        Objective = null;
        Timer = 0f;
        Agent.speed = Speed;

        // The same point can be picked again, since the range includes the current index.
        Index = Random.Range(0, ControlPoints.Count);
        Direction = ControlPoints[Index];
    }

    private bool isExternalImpulseActive = false;
    private Coroutine recovery;

    public void ApplyImpulse(Vector3 movement, float knockbackRecoveryTime)
    {
        // Without a rigidbody the call does nothing and the agent keeps running.
        if (rb != null)
        {
            isExternalImpulseActive = true;

            // Disable NavMeshAgent temporarily to avoid conflicts with manual forces
            if (Agent.enabled) Agent.isStopped = true;
            // The agent is turned off so the physics impulse is not overwritten by navigation.
            Agent.enabled = false;

            // Apply external impulse
            rb.AddForce(movement, ForceMode.Impulse);

            // Start recovery coroutine; a newer knockback replaces the running one's recovery time
            if (recovery != null) StopCoroutine(recovery);
            recovery = StartCoroutine(RecoverFromExternalImpulse(knockbackRecoveryTime));
        }
    }

    private IEnumerator RecoverFromExternalImpulse(float externalImpulseRecoveryTime)
    {
        // Optional waiting time to allow players to hit the enemy thief to get the keys back if they are lucky
        yield return new WaitForSeconds(externalImpulseRecoveryTime);

        // The agent must be enabled again before isStopped can be set.
        Agent.enabled = true;

        Agent.isStopped = false;
        isExternalImpulseActive = false;

    }
}
