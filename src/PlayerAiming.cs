/*
 * Runs the owner's aiming, edge turning and a two-stroke mouse reload gesture from LateUpdate.
 * Each frame it reads the cursor from the input reader, then runs the reload state machine, aims
 * the pivot along the cursor ray, moves the reload star image under the cursor and turns the
 * player when the cursor nears a screen edge. Progress is exposed through IsReloaded and three
 * events that PlayerAudio turns into sounds, and SetIsReloadedToFalse must be called before a new
 * reload can start.
 */
using Cinemachine;
using System;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAiming : NetworkBehaviour
{
    [Header("References")]
    [SerializeField] private InputReader inputReader;
    [SerializeField] private Transform pivot;
    [SerializeField] private CinemachineVirtualCamera virtualCamera;
    [SerializeField] private Canvas followCamCanvas;
    [SerializeField] private Image reloadStarImage;


    [Header("Settings")]
    [SerializeField] private int ownerPriority = 15;
    /// <summary>
    /// Gesture thresholds: minSpeed is in screen pixels per second, minDistance in pixels, and the
    /// three times are in seconds.
    /// </summary>
    private readonly float minSpeed = 100f;
    private readonly float minDistance = 300f;
    private readonly float maxDownTime = .5f;
    private readonly float maxUpTime = 1f;
    private readonly float reloadCooldown = 1.5f;
    private bool canReload = false;
    private Vector3 rotationOffset = new Vector3(0f, -90f, 0f);
    private float borderDistance = 150f;
    private float rotationMultiplier = 2f;


    private Vector2 aimScreenPosition;
    private float reloadStarFillAmount;
    private bool isEscapeToggled;
    private float playerYRotation;
    public bool isRotatingLeft = false;
    public bool isRotatingRight = false;

    /// <summary>
    /// Stays true after a completed gesture until SetIsReloadedToFalse runs; while it is true the
    /// cooldown is skipped and neither gesture phase runs, because isUpLoaded is also still set.
    /// </summary>
    public bool IsReloaded = false;

    private Vector2 lastCursorPosition;
    private Vector2 initialCursorPosition;
    private bool isDownLoaded;
    private bool isUpLoaded;
    private float AccumulatedDownDistance;
    private float AccumulatedUpDistance;
    private float downTimer;
    private float upTimer;
    private float reloadTimer;

    public event Action ReloadDownAudioEvent;
    public event Action<float> ReloadUpAudioEvent;

    public event Action ReloadCancelledAudioEvent;



    public override void OnNetworkSpawn()
    {
        if (!IsOwner) { return; }

        inputReader.EscapeEvent += HandleEscapeEvent;

        lastCursorPosition = inputReader.AimPosition;
        initialCursorPosition = lastCursorPosition;
    }
    public override void OnNetworkDespawn()
    {
        inputReader.EscapeEvent -= HandleEscapeEvent;
    }
    private void HandleEscapeEvent(bool escapeToggled)
    {
        isEscapeToggled = escapeToggled;
    }
    private void LateUpdate()
    {
        if(!IsOwner) { return; }

        virtualCamera.Priority = ownerPriority;

        aimScreenPosition = inputReader.AimPosition;

        // While the escape menu is toggled the star is hidden and reload, aim and edge turning
        // pause; when the window is unfocused those steps are skipped as well.
        if (isEscapeToggled)
        {
            reloadStarImage.gameObject.SetActive(false);
        }
        else if (Application.isFocused)
        {
            HandleReloading();
            AimToCursor();
           
            ImagenEstrellaSeguirAlRaton();
            ComprobarRatonEstaEnBorde();
        }


    }
    public void HandleReloading()
    {
        // Cooldown phase: reloadTimer fills the star from 0 to 1, and at 60 fps each frame adds
        // about 0.0167 s, so it completes after about 90 frames (1.5 s). Until then the method
        // returns early and no gesture is tracked.
        if (!canReload && !IsReloaded)
        {
            if (!reloadStarImage.gameObject.activeSelf && !isEscapeToggled)
            {
                reloadStarImage.gameObject.SetActive(true);
            }

            reloadTimer += Time.deltaTime;

            reloadStarFillAmount = Mathf.Clamp01(reloadTimer / reloadCooldown);
            reloadStarImage.fillAmount = reloadStarFillAmount;

            if (reloadTimer >= reloadCooldown)
            {
                canReload = true;
                reloadTimer = 0;

                reloadStarImage.gameObject.SetActive(false);
            }
            else
            {
                return;
            }
        }

        // Vertical cursor velocity in pixels per second, negative when moving down; for example 5
        // px down in a 0.0167 s frame gives about -300, past the -100 limit.
        Vector2 mouseDelta = aimScreenPosition - lastCursorPosition;
        float speed = mouseDelta.y / Time.deltaTime;

        // Fase Teclada abajo 
        if (!isDownLoaded && !isUpLoaded)
        {
            // Down phase: each frame moving down faster than 100 px/s adds that frame's vertical
            // travel and its time, and one slower frame resets both. The stroke counts once 300 px
            // are gathered within 0.5 s, an average of at least 600 px/s; if 0.5 s pass first it
            // cannot succeed until a slower frame resets the counters.
            if (speed < -minSpeed)
            {
                AccumulatedDownDistance += Mathf.Abs(aimScreenPosition.y - initialCursorPosition.y);
                if (!isDownLoaded)
                {
                    downTimer += Time.deltaTime;

                    if (downTimer <= maxDownTime && AccumulatedDownDistance >= minDistance)
                    {

                        isDownLoaded = true;

                        ResetDownValues();

                        ReloadDownAudioEvent?.Invoke();
                    }
                    
                }
            }
            else
            {
                ResetDownValues();
            }
        }



        // Fase de recargado arriba
        if (isDownLoaded && !isUpLoaded)
        {

            // Up phase, entered in the same frame the down stroke succeeds: within 1 s, each frame
            // not moving down faster than 100 px/s adds its absolute vertical travel, while a fast
            // downward frame clears only the distance, not the timer. The event receives upTimer
            // before the counters are cleared, so it carries the elapsed stroke time.
            if (upTimer < maxUpTime)
            {
                upTimer += Time.deltaTime;

                if (mouseDelta.y > - minSpeed * Time.deltaTime)
                {

                    AccumulatedUpDistance += Mathf.Abs(aimScreenPosition.y - initialCursorPosition.y);

                    if (upTimer <= (maxUpTime) && AccumulatedUpDistance >= minDistance)
                    {
                        isUpLoaded = true;
                        IsReloaded = true;
                       
                        ReloadUpAudioEvent?.Invoke(upTimer);

                        ResetUpValues();

                        Debug.Log("Reloaded");
                       
                    }

                }
                else
                {
                    AccumulatedUpDistance = 0f; 
                }
            }
            else
            {
                // Timing out also clears canReload, so the cooldown and star fill run again before
                // another attempt.
                ResetUpValues();
                ResetReload();
                ReloadCancelledAudioEvent?.Invoke();
            }
        }


        lastCursorPosition = Input.mousePosition;
        initialCursorPosition = lastCursorPosition;
    }
    private void ResetDownValues()
    {
        downTimer = 0f;
        AccumulatedDownDistance = 0f;
    }
    private void ResetUpValues()
    {
        upTimer = 0f;
        AccumulatedUpDistance = 0f;
    }
    private void ResetReload()
    {
        isDownLoaded = false;
        isUpLoaded = false;
        canReload = false;
    }

    public void SetIsReloadedToFalse()
    {
        IsReloaded = false;
        ResetReload();
    }
    private void AimToCursor()
    {
        // The cursor ray ignores the IgnoreProjectile layer; if it hits nothing the pivot aims at
        // a point 20 units along the ray.
        Ray ray = Camera.main.ScreenPointToRay(aimScreenPosition);


        //Crear mascara para ignorar raycast
        int layerMask = ~LayerMask.GetMask("IgnoreProjectile");

        Vector3 targetPoint;

        if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, layerMask))
        {
            targetPoint = hit.point;
        }
        else
        {
            targetPoint = ray.GetPoint(20);
        }

        Vector3 aimDirection = (targetPoint - pivot.position).normalized;

        Quaternion aimRotation = Quaternion.LookRotation(aimDirection);

        // With zero pitch, the -90 degree yaw shift leaves the pivot's local +X axis, rather than
        // +Z, facing the target.
        aimRotation = Quaternion.Euler(aimRotation.eulerAngles.x, aimRotation.eulerAngles.y + rotationOffset.y, aimRotation.eulerAngles.z);

        pivot.rotation = aimRotation;
    }

    private void ComprobarRatonEstaEnBorde()
    {
        // The border is 7.8% of the stored resolution width, e.g. 1920 px gives about 150 px; the
        // left test uses that width directly while the right test measures back from Screen.width.
        borderDistance = SaveCurrentResolution.Instance.CurrentWidthResolution * 0.078f;



        // Izquierda
        if (aimScreenPosition.x <= borderDistance)
        {
            // Turning runs at 35 × 2 = 70 degrees per second; playerYRotation is a running total
            // starting at 0, and writing eulerAngles replaces the whole rotation with that yaw and
            // zero pitch and roll.
            playerYRotation -= 35f * rotationMultiplier * Time.deltaTime;
            transform.eulerAngles = new Vector3(0f, playerYRotation, 0f);
            isRotatingLeft = true;
        }
        else
        {
            isRotatingLeft = false;
        }

        // Derecha
        if (aimScreenPosition.x >= Screen.width - borderDistance)
        {
            playerYRotation += 35f * rotationMultiplier * Time.deltaTime;
            transform.eulerAngles = new Vector3(0f, playerYRotation, 0f);
            isRotatingRight = true;
        }
        else
        {
            isRotatingRight = false;
        }
    }

    private void ImagenEstrellaSeguirAlRaton()
    {
        RectTransform canvasRect = followCamCanvas.GetComponent<RectTransform>();

        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, aimScreenPosition, followCamCanvas.worldCamera, out Vector2 pos);

        reloadStarImage.GetComponent<RectTransform>().localPosition = pos;
    }


}
