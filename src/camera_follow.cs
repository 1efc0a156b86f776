using UnityEngine;

public class camera_follow : MonoBehaviour
{
    public Transform player; // Reference to the player's transform
    public Vector3 offset = new Vector3(0f, 5f, -10f); // Adjustable offset for camera positioning
    public float smoothSpeed = 0.125f; // Smoothing factor for camera movement
    public float rotationSmoothSpeed = 5f; // Smoothing factor for rotation
    
    private Vector3 velocity = Vector3.zero; // Velocity used for SmoothDamp
    /// <summary>
    /// LateUpdate runs after the player has moved this frame, so the camera follows without a
    /// one-frame lag.
    /// </summary>
    private void LateUpdate()
    {
        if (player == null)
        {
            Debug.LogWarning("Player Transform not assigned!");
            return;
        }
        // Calculate the desired position for the camera
        Vector3 desired_position = player.position + offset;

        // Smoothly interpolate between the camera's current position and the desired position
        transform.position = Vector3.SmoothDamp(transform.position, desired_position, ref velocity, smoothSpeed);

        // Rotate the camera to look at the player
        Quaternion rot = Quaternion.LookRotation(player.position - transform.position);
        // The Slerp factor scales with frame time; at 5 and 60 fps it moves about 8% of the way
        // each frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, rotationSmoothSpeed * Time.deltaTime);
    }
}
