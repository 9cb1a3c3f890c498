/*
 * Pushes a player-tagged body along world +x while it stays in range: entering the trigger picks
 * the bottle and its parent Rigidbody, each physics step applies acceleration scaled by distance,
 * and enable or disable starts or stops the fan sound and particles.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class DeskFanBlow : MonoBehaviour
{
    private Transform trackingBottle;
    private Rigidbody bodyBottle;

    [SerializeField]
    private ParticleSystem windBlowParticles;

    [SerializeField]
    private float maxDistance = 2f;

    [SerializeField]
    private float blowPower = 10f;

    // Start is called before the first frame update
    void Start()
    {
    }

    void OnEnable()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ventilator", transform);
        windBlowParticles.Play();
    }

    void OnDisable()
    {
        // These checks let shutdown go ahead when the audio singleton or the particle system no
        // longer exists.
        if (null != MasterAudio.Instance)
            MasterAudio.StopAllSoundsOfTransform(transform);
        if (null != windBlowParticles)
            windBlowParticles.Stop();
    }

    void FixedUpdate()
    {
        if (trackingBottle != null)
        {
            // Power is 1 at the fan's x and falls linearly to 0 at maxDistance ahead; for example,
            // 1 unit away with maxDistance 2 gives 0.5.
            var power = 1f - (trackingBottle.position.x - transform.position.x) / maxDistance;
            if(power < 0) {
                Debug.Log("Lost tracking bottle for power " + power);
                // Past maxDistance the bottle is released, and only a new trigger entry resumes
                // blowing.
                trackingBottle = null;
            } else {
                if (bodyBottle)
                {
                    bodyBottle.AddForce(Vector3.right * blowPower * power, ForceMode.Acceleration);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        Debug.Log("Enter tro trigger: " + other.name);
        if(other.gameObject.CompareTag("Player")) {
            Debug.Log("Fan catched player bottle...");
            trackingBottle = other.transform;
            bodyBottle = trackingBottle.GetComponentInParent<Rigidbody>();
        }
    }
}
