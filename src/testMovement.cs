/*
 * Moves a Rigidbody with the legacy Horizontal and Vertical axes in the object's local frame and
 * applies an upward impulse when Space is pressed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class testMovement : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float jumpForce = 5f;
    public Transform groudCheck;
    public LayerMask groundLayer;

    private Rigidbody rb;
    private bool isGrounded;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        // A 0.2-unit sphere at groudCheck tests for colliders on groundLayer.
        isGrounded = Physics.CheckSphere(groudCheck.position, 0.2f, groundLayer);

        Vector3 movement = new Vector3(horizontal, 0, vertical) * moveSpeed * Time.deltaTime;
        // TransformDirection turns the local input offset into world space before MovePosition.
        rb.MovePosition(rb.position + transform.TransformDirection(movement));

        if (Input.GetKeyDown(KeyCode.Space))
        {
            rb.AddForce(new Vector3(0f, jumpForce, 0f), ForceMode.Impulse);
        }
    }
}
