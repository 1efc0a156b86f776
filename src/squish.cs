/*
 * Squashes and stretches a mesh from its Rigidbody velocity, easing its scale toward a target each
 * frame.
 */
using UnityEngine;

public class squish : MonoBehaviour
{
    [SerializeField] private float squishFactor = 0.5f;
    [SerializeField] private float maxSquish = 0.5f;
    [SerializeField] private float recoverySpeed = 5f;
    public GameObject mesh;

    private Rigidbody rb;
    private Vector3 originalScale;

    void Start()
    {
        originalScale = mesh.transform.localScale;
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        Vector3 velocity = rb != null ? rb.velocity : Vector3.zero;

        // x and z shrink with speed on their own axis, y grows with total speed, each clamped to 1
        // ± maxSquish; velocity (2,0,0) with factor 0.5 gives x 0 clamped to 0.5, y 2 clamped to
        // 1.5, z 1.
        float xScale = Mathf.Clamp(1 - Mathf.Abs(velocity.x) * squishFactor, 1 - maxSquish, 1 + maxSquish);
        float yScale = Mathf.Clamp(1 + Mathf.Abs(velocity.magnitude) * squishFactor, 1 - maxSquish, 1 + maxSquish);
        float zScale = Mathf.Clamp(1 - Mathf.Abs(velocity.z) * squishFactor, 1 - maxSquish, 1 + maxSquish);

        Vector3 targetScale = new Vector3(originalScale.x * xScale, originalScale.y * yScale, originalScale.z * zScale);

        mesh.transform.localScale = Vector3.Lerp(mesh.transform.localScale, targetScale, Time.deltaTime * recoverySpeed);
    }
}
