/*
 * Moves a rigidbody player from input and handles ground detection, jumps with limited midair
 * jumps, timed external impulses and teleporting to a start position. Every instance runs particle
 * emission and ground detection in FixedUpdate, while only the owner subscribes to input and
 * drives velocity. The owner's FixedUpdate checks, in order, GameStateManager's start-position
 * flag, the GameStarting state and an active impulse, each overriding normal movement; otherwise
 * it eases horizontal velocity toward the input direction and leaves vertical velocity to physics.
 */
using System;
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class PlayerMovement : NetworkBehaviour
{
    [Header("References")]
    [SerializeField] private InputReader inputReader;
    [SerializeField] private Transform bodyTransform;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private ParticleSystem magicParticles;
    [SerializeField] private CapsuleCollider capsuleCollider;
    [SerializeField] private PlayerAudio playerAudio;

    private ParticleSystem.EmissionModule emissionModule;

    [Header("Settings")]
    [SerializeField] private float movementSpeed = 4f;
    [SerializeField] private float particleEmmisionValue = 10f;
    [SerializeField] private float jumpForce = 50f;
    [SerializeField] private float smoothingFactor = 0.1f;
    private Vector3 gameStartedPosition = new(100, 100, 100);

    /// <summary>
    /// Written by the server at spawn (1) and by ModifyMaxJumpsInAir; read by CanJump on the owner.
    /// </summary>
    public NetworkVariable<int> MaxJumpsInMidair = new();

    const float ParticleStopThreshold = 0.005f;

    private Vector3 previousMovementInput;
    private Vector3 previousPos;

    public event Action OnJump;
    [field: SerializeField] public bool OnFloor { get; private set; }
    public float GroundAngulation { get; private set; }
    private float EscalationDistance = 3f;
    private float FloorDetectionRange;
    private float MaxAngulationAngle = 45f;
    bool isExternalImpulseActive = false;
    Vector3 externalImpulseDirection;
    bool isEscapeToggled = false;
    float delayTeleporting = 0f;
    private int MidAirJumpsUsed;

    private void Awake()
    {
        emissionModule = magicParticles.emission;

    }

    public override void OnNetworkSpawn()
    {
        if (IsServer) { MaxJumpsInMidair.Value = 1; }

        // Runs on every instance because DetectGround runs everywhere; e.g. a capsule 2 high and 1
        // wide gives 1 - 0.5 + 0.1 = 0.6 units.
        GetFloorDetectionRange();

        if (!IsOwner) { return; }

        inputReader.MoveEvent += HandleMove;
        inputReader.JumpEvent += HandleJump;
        inputReader.EscapeEvent += HandleEscapeEvent;

    }
    public override void OnNetworkDespawn()
    {
        if (!IsOwner) { return; }

        inputReader.MoveEvent -= HandleMove;
        inputReader.JumpEvent -= HandleJump;
        inputReader.EscapeEvent -= HandleEscapeEvent;

    }

    private void FixedUpdate()
    {

        // Particles emit only while the body moved more than about 0.07 units (the square root of
        // 0.005) since the last physics step, so this follows real displacement on any instance,
        // not input.
        if ((transform.position - previousPos).sqrMagnitude > ParticleStopThreshold)
        {
            emissionModule.rateOverTime = particleEmmisionValue;
        }
        else
        {
            emissionModule.rateOverTime = 0f;
        }

        previousPos = transform.position;


        DetectGround();

        if (!IsOwner) { return; }


        // While the flag is set, horizontal velocity is zeroed and a teleport happens once 0.1 s
        // of steps have accumulated; this repeats every 0.1 s for as long as the flag stays true.
        if (GameStateManager.Instance.movingPlayersToStartPosition.Value)
        {

            rb.velocity = new Vector3(0f, rb.velocity.y, 0f);
            delayTeleporting += Time.deltaTime;
            if (delayTeleporting < .1f) { return; }
            delayTeleporting = 0f;
            MovePlayerToStartPosition();
            return;
        }

        if (GameStateManager.Instance.gameState.Value == GameState.GameStarting)
        {
            rb.velocity = new Vector3(0f, rb.velocity.y, 0f);
            return;
        }

        // During an impulse, input is ignored and each step restarts from the impulse vector until
        // the recovery coroutine clears the flag.
        if (isExternalImpulseActive)
        {
            rb.velocity = externalImpulseDirection;
            return;
        }




        Vector3 movement = bodyTransform.forward * previousMovementInput.z + bodyTransform.right * previousMovementInput.x;

        // Input is normalized so diagonals are no faster; the lerp factor is fixedDeltaTime ×
        // smoothingFactor, e.g. 0.02 × 0.1 = 0.002, so each step closes only 0.2% of the gap to
        // the target velocity.
        Vector3 targetVelocity = movement.normalized * movementSpeed;
        Vector3 currentVelocity = rb.velocity;
        Vector3 newVelocity = Vector3.Lerp(currentVelocity, targetVelocity, Time.fixedDeltaTime * smoothingFactor);

        // Mantener la componente Y de la velocidad actual
        newVelocity.y = currentVelocity.y;

        rb.velocity = newVelocity;
    }

    private void HandleMove(Vector3 movementInput)
    {
        if (isEscapeToggled) { return; }

        previousMovementInput = movementInput;
    }
    private void HandleJump()
    {
        if (isEscapeToggled || isExternalImpulseActive) { return; }

        if (GameStateManager.Instance.gameState.Value == GameState.GameStarting) { return; }

        // CanJump spends a midair jump whenever it returns true in the air, so it is checked only
        // after every other guard has passed.
        if (!CanJump()) return;

        // Zeroing vertical velocity first makes the impulse start from no vertical speed, so a
        // midair jump isn't weakened by falling speed.
        rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
        rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
        OnJump?.Invoke();

        playerAudio.PlayJumpAudioClip();
    }

    private void HandleEscapeEvent(bool escapeToggled)
    {
        isEscapeToggled = escapeToggled;
    }

    // Check if we have any value of Jump left for midair jumps
    public bool CanJump()
    {
        // If we are on floor we can always jump
        if (OnFloor)
        {
            return true;
        }
        // if we are not on floor we can only jump if we still have more midair jumps left
        else if (MidAirJumpsUsed < MaxJumpsInMidair.Value)
        {
            // Each airborne true result uses up one jump; DetectGround resets the count once the
            // player is on floor.
            MidAirJumpsUsed++;
            return true;
        }
        return false;
    }

    public void ApplyImpulse(Vector3 movement, float externalImpulseRecoveryTime)
    {
        if (rb != null)
        {
            // The impulse is added once and then reapplied as velocity by FixedUpdate; each call
            // starts its own timer, and whichever timer finishes first clears the flag.
            isExternalImpulseActive = true;
            externalImpulseDirection = movement;
            rb.AddForce(movement, ForceMode.Impulse);
            StartCoroutine(RecoverFromExternalImpulse(externalImpulseRecoveryTime));
        }
    }
    IEnumerator RecoverFromExternalImpulse(float externalImpulseRecoveryTime)
    {
        yield return new WaitForSeconds(externalImpulseRecoveryTime);
        isExternalImpulseActive = false;
    }

    // External
    public void ModifyMaxJumpsInAir(int maxJumps)
    {
        Debug.Log($"ModifyMaxJumpsInAir. Player: {OwnerClientId}, Amount: {maxJumps}");
        MaxJumpsInMidair.Value = maxJumps;
    }

    public void MovePlayerToStartPosition()
    {
        if (rb == null)
        {
            Debug.LogError("Rigidbody is not assigned");
            return;
        }

        // Interpolation is set to None for the teleport through a disposable helper that is
        // disposed when the block ends.
        using (new DisposableRigidbodyInterpolation(rb, RigidbodyInterpolation.None))
        {
            Vector3 position = FindEmptyPosition(gameStartedPosition);
            transform.position = position;
        }
    }

    private Vector3 FindEmptyPosition(Vector3 startPosition)
    {
        Vector3 position = startPosition;
        // Colliders are gathered once around the start point with a radius equal to the capsule's
        // width; the loop then climbs one capsule height at a time until no gathered collider's
        // bounds contain the point, e.g. a 2 unit tall capsule tries y = 100, 102, 104.
        Collider[] colliders = Physics.OverlapSphere(startPosition, capsuleCollider.bounds.size.x);
        bool positionFound = false;

        while (!positionFound)
        {
            bool isOccupied = false;

            foreach (var collider in colliders)
            {
                if (collider != capsuleCollider && collider.bounds.Contains(position))
                {
                    isOccupied = true;
                    break;
                }
            }

            if (isOccupied)
            {
                position += Vector3.up * capsuleCollider.bounds.size.y;
            }
            else
            {
                positionFound = true;
            }
        }

        return position;
    }
    // Assuming the collider is the bounding shape around the player
    // We calculate how much we are going to "sink" into a slope/floor to detect wether or not we are on floor
    void GetFloorDetectionRange()
    {
        // Bounds y = height
        FloorDetectionRange = (capsuleCollider.bounds.size.y / 2) - (capsuleCollider.bounds.size.x / 2) + 0.1f;
    }

    /// <summary>
    /// The sphere cast decides contact, and the separate ray of up to 3 units only supplies the
    /// slope angle, which keeps its previous value if that ray misses. Contact on a slope of 45
    /// degrees or less counts as floor and refills midair jumps.
    /// </summary>
    public void DetectGround()
    {
        // SphereCast
        //	- Cast bounding sphere downwards from our position. So it "sinks" into the ground a little bit
        if (Physics.SphereCast(transform.position, (capsuleCollider.bounds.size.x / 2), -transform.up, out RaycastHit hit, FloorDetectionRange))
        {
            // Draw fixed down ray with length the distance to the floor of our cast
            Debug.DrawRay(transform.position, -transform.up * (hit.distance + (capsuleCollider.bounds.size.x / 2)), Color.red);

            // Raycast
            //	- Cast ray downwards to calculate angulation of the hit normal
            if (Physics.Raycast(transform.position, -transform.up, out RaycastHit angulationHit, EscalationDistance))
            {
                GroundAngulation = Vector3.Angle(Vector3.up, angulationHit.normal);
            }

            // Perform dumb logic to determine if we are on floor or not.
            OnFloor = GroundAngulation <= MaxAngulationAngle;

            if (OnFloor)
            {
                MidAirJumpsUsed = 0;
            }

            // Debug Down Ray with length depending on our onFloor property
            Debug.DrawRay(transform.position + (transform.forward * .01f), Vector3.down * EscalationDistance, Color.magenta);
        }
        else
        {
            OnFloor = false;
            Debug.DrawRay(transform.position, -transform.up * (capsuleCollider.bounds.size.y / 2), Color.red / 2);
        }
    }


}
