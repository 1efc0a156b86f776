/*
 * Adds an acceleration of fixed size toward gravitySource on every physics step, whatever the
 * distance.
 */
using UnityEngine;

/// <summary>
/// Pulls this body toward gravitySource every physics step.
/// </summary>
public class playerGravity : MonoBehaviour
{
    public Transform gravitySource;
    public float gravityStrength = 10f;
    public float surfaceCheckDistance = 0.8f;
    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        ApplyCustomGravity();
    }

    void ApplyCustomGravity()
    {
        // Normalizing drops the distance, so the pull is always gravityStrength. Acceleration mode
        // makes it independent of the body's mass.
        Vector3 gravityDir = (gravitySource.position - transform.position).normalized;
        rb.AddForce(gravityDir * gravityStrength, ForceMode.Acceleration);
    }
}
