/*
 * Player-controlled pitchfork. Holding the left mouse button charges a shot; releasing it sets the
 * Rigidbody's velocity toward the cursor in proportion to the charge, and a cooldown follows.
 * While charging, it wobbles along its forward axis and turns toward the cursor, and a percentage
 * label and a fake cursor follow the mouse. Past pumpingStartPercent, charge rises faster and
 * extra sound and particles play. Right-click cancels a charge and damps velocity. The camera
 * follows in FixedUpdate at the offset measured in Start. Input stops while GameManager reports an
 * open menu or game over.
 */
using UnityEngine;
using UnityEngine.UI;

public class pitchfork : MonoBehaviour
{
    [Header("Settings")]
    public float maxCharge = 100f;
    public float chargeRate = 50f;
    /// <summary>
    /// Compared with the raw charge value, so it matches a percentage only while maxCharge is 100.
    /// </summary>
    public float pumpingStartPercent = 80f;
    public float launchForce = 10f;
    public float pumpSpeed = 10f;
    public Vector2 textOffset = new Vector2(50f, 20f);

    [Header("Effects")]
    public AudioSource chargingSound;
    public AudioSource pumpingSound;
    public AudioSource releaseSound;
    public Camera mainCamera;
    public ParticleSystem nearMaxChargeParticles;

    [Header("UI")]
    public Text chargeText;
    public RectTransform fakeCursor;

    private float currentCharge = 0f;
    private bool isCharging = false;
    private bool isOnCooldown = false;
    private float cooldownTimer = 0f;
    private Rigidbody rb;
    private Vector3 originalScale;
    private Vector3 originalPosition;
    private float lastLaunchStrength;
    /// <summary>
    /// Camera position minus pitchfork position at Start. FollowObjectWithCamera keeps the camera
    /// at this offset.
    /// </summary>
    private Vector3 cameraOffset;

    void Start()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        rb = GetComponent<Rigidbody>();

        // Points the camera straight down for a top-down view.
        mainCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

        originalScale = transform.localScale;
        originalPosition = transform.position;

        // Measured from the camera's scene position, so where the camera is placed in the scene
        // sets the follow distance.
        cameraOffset = mainCamera.transform.position - transform.position;

        if (chargeText != null)
            chargeText.enabled = false;

        if (fakeCursor != null)
            fakeCursor.gameObject.SetActive(false);

        Cursor.visible = true;
    }

    void Update()
    {
        // While the menu is open or the game is over, the system cursor is shown and the charge UI
        // is hidden every frame. isCharging and currentCharge stay as they were.
        if (!enabled || IsMenuOpen() || IsGameOver())
        {
            Cursor.visible = true;

            if (fakeCursor != null)
                fakeCursor.gameObject.SetActive(false);

            if (chargeText != null)
                chargeText.enabled = false;

            return;
        }

        HandleCursor();

        // No input is read during cooldown. A press that starts then is not picked up later,
        // because charging begins only on GetMouseButtonDown.
        if (isOnCooldown)
        {
            cooldownTimer -= Time.deltaTime;
            if (cooldownTimer <= 0f)
                isOnCooldown = false;

            UpdateChargeUI();
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            StartCharging();
        }

        if (Input.GetMouseButton(0) && isCharging)
        {
            ChargeUp();
            ApplyChargingEffects();
            RotateTowardsMouse();
        }

        // Launch reads currentCharge before StopCharging sets it to zero, so this order matters.
        if (Input.GetMouseButtonUp(0) && isCharging)
        {
            Launch();
            StopCharging();
        }

        // Right-click cancels a charge. SlowDown runs only on this frame, so velocity moves just
        // one step toward zero, about 8 percent at 60 fps.
        if (Input.GetMouseButtonDown(1) && isCharging)
        {
            StopCharging();
            SlowDown();
        }

        UpdateChargeUI();
    }


    /// <summary>
    /// Camera follow runs in step with the physics that move the Rigidbody.
    /// </summary>
    void FixedUpdate()
    {
        FollowObjectWithCamera();
    }

    void StartCharging()
    {
        isCharging = true;
        currentCharge = 0f;
        // Anchors the wobble, and the position restored on stop, to where charging began.
        originalPosition = transform.position;

        if (chargingSound != null)
        {
            chargingSound.loop = true;
            chargingSound.Play();
        }
    }

    void ChargeUp()
    {
        // With the defaults, 50 per second reaches 80 in 1.6 s. From there an extra 75 per second
        // gives 125 per second, so 100 comes about 0.16 s later.
        currentCharge += chargeRate * Time.deltaTime;
        if (currentCharge > maxCharge)
            currentCharge = maxCharge;

        if (currentCharge >= pumpingStartPercent)
        {
            currentCharge += (chargeRate * 1.5f) * Time.deltaTime;
            if (currentCharge > maxCharge)
                currentCharge = maxCharge;

            if (pumpingSound != null && !pumpingSound.isPlaying)
                pumpingSound.Play();

            if (nearMaxChargeParticles != null && !nearMaxChargeParticles.isPlaying)
                nearMaxChargeParticles.Play();
        }
    }

    void ApplyChargingEffects()
    {
        // Up to 0.08 units either way along forward. With pumpSpeed 10, one cycle takes about 0.63
        // s.
        float pumpingOffset = Mathf.Sin(Time.time * pumpSpeed) * 0.08f;
        transform.position = originalPosition + (transform.forward * pumpingOffset);
    }

    void StopCharging()
    {
        isCharging = false;
        currentCharge = 0f;
        transform.localScale = originalScale;
        // Snaps back to the charge start position and drops the wobble offset.
        transform.position = originalPosition;

        if (chargingSound != null)
        {
            chargingSound.Stop();
            chargingSound.loop = false;
        }

        if (pumpingSound != null)
            pumpingSound.Stop();

        if (nearMaxChargeParticles != null && nearMaxChargeParticles.isPlaying)
            nearMaxChargeParticles.Stop();

        if (chargeText != null)
            chargeText.enabled = false;

        if (fakeCursor != null)
            fakeCursor.gameObject.SetActive(false);
    }

    void Launch()
    {
        Vector3 mouseScreenPos = Input.mousePosition;
        // The pitchfork's screen depth, so the mouse point is unprojected at the pitchfork's
        // distance from the camera.
        mouseScreenPos.z = Camera.main.WorldToScreenPoint(transform.position).z;
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);

        // Keeps any height difference, whereas RotateTowardsMouse flattens it.
        Vector3 currentDirection = (mouseWorldPos - transform.position).normalized;

        // For example, a charge of 50 out of 100 with launchForce 10 gives speed 5.
        float launchStrength = launchForce * (currentCharge / maxCharge);
        rb.velocity = currentDirection * launchStrength;
        lastLaunchStrength = launchStrength;

        if (releaseSound != null)
            releaseSound.Play();

        // This threshold is fixed at 80, independent of pumpingStartPercent. At or above it the
        // cooldown is 2.5 s.
        if (currentCharge >= 80f)
        {
            cooldownTimer = 2.5f;
        }
        else
        {
            // Below it, the cooldown scales from 0.2 to 1.5 s with the charge fraction; half
            // charge gives 0.85 s.
            cooldownTimer = Mathf.Lerp(0.2f, 1.5f, launchStrength / launchForce);
        }

        isOnCooldown = true;
    }

    void SlowDown()
    {
        rb.velocity = Vector3.Lerp(rb.velocity, Vector3.zero, Time.deltaTime * 5f);
    }

    void RotateTowardsMouse()
    {
        Vector3 mouseScreenPos = Input.mousePosition;
        mouseScreenPos.z = Camera.main.WorldToScreenPoint(transform.position).z;
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);

        Vector3 direction = mouseWorldPos - transform.position;
        // Flattened so the pitchfork only turns about the vertical axis.
        direction.y = 0;

        // Skips near-zero directions, which give LookRotation nothing to face.
        if (direction.sqrMagnitude > 0.001f)
        {
            Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
            // Turns part of the way each frame, so the pitchfork eases toward the cursor instead
            // of snapping.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 10f);
        }
    }

    void FollowObjectWithCamera()
    {
        if (mainCamera != null)
        {
            Vector3 targetPosition = transform.position + cameraOffset;
            // Follows faster while the Rigidbody moves at more than 1 unit per second.
            float followSpeed = rb.velocity.magnitude > 1f ? 8f : 5f;
            mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, targetPosition, Time.deltaTime * followSpeed);
        }
    }

    void UpdateChargeUI()
    {
        if (chargeText == null)
            return;

        if (isCharging)
        {
            chargeText.enabled = true;
            // Percent of maxCharge, floored, so 99.9 shows 99%.
            float chargePercent = (currentCharge / maxCharge) * 100f;
            chargeText.text = Mathf.FloorToInt(chargePercent).ToString() + "%";

            float t = Mathf.InverseLerp(0f, 100f, chargePercent);
            Color targetColor = Color.Lerp(Color.white, Color.red, t);
            // The label color eases toward the target instead of jumping.
            chargeText.color = Color.Lerp(chargeText.color, targetColor, Time.deltaTime * 8f);

            Vector2 mousePos = Input.mousePosition;
            // Screen-pixel mouse position plus textOffset.
            chargeText.transform.position = mousePos + textOffset;

            if (fakeCursor != null)
            {
                fakeCursor.gameObject.SetActive(true);
                fakeCursor.position = Input.mousePosition;
            }
        }
        else
        {
            chargeText.enabled = false;

            if (fakeCursor != null)
                fakeCursor.gameObject.SetActive(false);
        }
    }

    void HandleCursor()
    {
        // Hides the system cursor while charging, when the fake cursor stands in, and shows it
        // whenever the menu is open.
        Cursor.visible = (!isCharging || IsMenuOpen());
    }

    bool IsMenuOpen()
    {
        // The null check lets the pitchfork run when no GameManager exists.
        return GameManager.Instance != null && GameManager.Instance.IsMenuOpen();
    }

    bool IsGameOver()
    {
        return GameManager.Instance != null && GameManager.Instance.isGameOver;
    }
}
