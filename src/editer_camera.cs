using UnityEngine;

public class editer_camera : MonoBehaviour
{
    // Target to follow
    public Transform target;

    // Camera settings
    public Vector3 offset = new Vector3(0f, 5f, -10f);
    public float smoothSpeed = 0.125f;
    /// <summary>
    /// Overshoots the goal by this fraction of the gap, e.g. a gap of 10 gives an aim point 3 past
    /// the target.
    /// </summary>
    public float springiness = 0.3f;
    public float rotationSmoothSpeed = 5f;

    // Velocity used for SmoothDamp
    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Kept between frames but only ever used inside LateUpdate.
    /// </summary>
    private Vector3 targetPosition = Vector3.zero;
    private Vector3 lastPosition = Vector3.zero;
    
    private void LateUpdate()
    {
        if (target == null)
        {
            Debug.LogWarning("Target Transform not assigned!");
            return;
        }

        // Get the target's position and calculate the target position
        targetPosition = target.position + offset;

        // Calculate the springy effect by applying a force towards the target's position
        Vector3 springForce = (targetPosition - transform.position) * springiness;

        // Apply the smoothing and springiness to the camera's position
        transform.position = Vector3.SmoothDamp(transform.position, targetPosition + springForce, ref velocity, smoothSpeed);

        // Rotate the camera to look at the target
        Quaternion rotation = Quaternion.LookRotation(target.position - transform.position);
        // Same frame-rate dependent Slerp as the play camera.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, rotationSmoothSpeed * Time.deltaTime);
    }
}
