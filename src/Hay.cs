/*
 * Hay pickup. On its first trigger contact with the player, it reports the pickup to the
 * GameManager and to its HaySpawner, then flies away spinning while it regrows from a squashed
 * scale. It can play a particle burst and a sound at contact. Once its renderer is no longer
 * visible, it destroys itself after destroyDelay seconds. HaySpawner gives it its spawner
 * reference through SetSpawner right after instantiation.
 */
using UnityEngine;

public class Hay : MonoBehaviour
{
    public ParticleSystem touchParticle;
    public AudioClip touchSound;
    public GameManager gameManager;
    public float upwardSpeed = 12f;
    public float forwardSpeed = 10f;
    public float shrinkYAmount = 0.5f;
    public float shrinkDuration = 0.2f;
    public float unshrinkDuration = 0.5f;
    public float destroyDelay = 3f;
    public float rotationSpeed = 360f;

    private bool launched = false;
    private bool offScreen = false;
    private Vector3 launchDirection;
    private Renderer rend;
    private Collider col;
    private float unshrinkTimer = 0f;
    private Vector3 originalScale;
    private Vector3 shrunkenScale;
    private AudioSource audioSource;

    // Reference to spawner to manage spawning & respawning
    private HaySpawner spawner;

    void Start()
    {
        rend = GetComponent<Renderer>();
        col = GetComponent<Collider>();

        originalScale = transform.localScale;
        // Only y is squashed, with a floor of 0.1 so the model never collapses or inverts. For
        // example, y 0.3 minus 0.5 gives 0.1.
        shrunkenScale = new Vector3(originalScale.x, Mathf.Max(0.1f, originalScale.y - shrinkYAmount), originalScale.z);

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        // Replaces any Inspector-assigned value with the first GameManager found in the scene.
        gameManager = FindObjectOfType<GameManager>();
    }

    public void SetSpawner(HaySpawner s)
    {
        spawner = s;
    }

    void OnTriggerEnter(Collider other)
    {
        // launched limits collection to one per hay, even if the player enters the trigger again.
        if (!launched && other.CompareTag("Player"))
        {
            col.isTrigger = false;

            // The hay's forward plus world up, normalized. Update adds a separate upwardSpeed term
            // on top of this.
            launchDirection = (transform.forward + Vector3.up).normalized;
            transform.localScale = shrunkenScale;
            launched = true;

            if (gameManager != null)
            {
                gameManager.CollectHay();
            }

            if (spawner != null)
            {
                // Notify spawner to handle respawning
                spawner.OnHayCollected(this.gameObject);
            }

            if (touchParticle != null)
            {
                var ps = Instantiate(touchParticle, transform.position, Quaternion.identity);
                ps.Play();
                // The particle object lives for the system's duration plus its longest start
                // lifetime, so the last particles can finish.
                Destroy(ps.gameObject, ps.main.duration + ps.main.startLifetime.constantMax);
            }

            if (touchSound != null && audioSource != null)
            {
                audioSource.PlayOneShot(touchSound);
            }
        }
    }

    void Update()
    {
        if (launched)
        {
            // Two moves each frame: along launchDirection at forwardSpeed, and straight up at
            // upwardSpeed.
            transform.position += launchDirection * forwardSpeed * Time.deltaTime;
            transform.position += Vector3.up * upwardSpeed * Time.deltaTime;

            transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime, Space.World);
            transform.Rotate(Vector3.right, rotationSpeed * Time.deltaTime, Space.World);

            // Regrows from the squashed scale to the original over unshrinkDuration. Clamp01 keeps
            // the final step from overshooting.
            if (unshrinkTimer < unshrinkDuration)
            {
                unshrinkTimer += Time.deltaTime;
                float t = Mathf.Clamp01(unshrinkTimer / unshrinkDuration);
                transform.localScale = Vector3.Lerp(shrunkenScale, originalScale, t);
            }

            // offScreen makes sure the destroy is scheduled only once. isVisible turns false when
            // no camera renders the hay.
            if (!offScreen && !rend.isVisible)
            {
                offScreen = true;
                Invoke("DestroySelf", destroyDelay);
            }
        }
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
