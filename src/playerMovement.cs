/*
 * Moves a Rigidbody player along one axis perpendicular to a gravity direction, which is derived
 * each frame as the direction from the player toward gravitySource. Update reads sideways input
 * into a direction, handles gravity-switch input, latches jump input, and translates the transform
 * when a raycast finds no obstacle; FixedUpdate then applies the latched jump. Gravity switches
 * and jumps share one jumpCount capped at maxJumps, which is reset to zero by a collision with a
 * surface facing away from gravity.
 */
using UnityEngine;

public class playerMovement : MonoBehaviour
{
    public Transform gravitySource;
    public Quaternion test;
    public GameObject mesh;
    public float moveSpeed = 10f;
    public float jumpForce = 10f;
    public LayerMask collisionLayers;

    /// <summary>
    /// Key codes, gamepad button ids and the goodControlls flag come from this component on the
    /// same GameObject.
    /// </summary>
    private playerControlls controls;
    private Rigidbody rb;
    private bool isGrounded;
    private bool shouldJump;
    /// <summary>
    /// Counts gravity changes and jumps together since the last landing; with maxJumps 2 a player
    /// can, for instance, switch gravity once and jump once before touching a surface again.
    /// </summary>
    private int jumpCount;
    private const int maxJumps = 2;

    void Start()
    {
        controls = GetComponent<playerControlls>();
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        Vector3 direction = Vector3.zero;
        // Unity's Vector3 == compares approximately, so this normalized vector matches an axis
        // constant only when the player lies almost exactly along that axis from gravitySource, as
        // ChangeGravity arranges.
        Vector3 gravityDirection = (gravitySource.position - transform.position).normalized;

        if (controls.goodControlls)
        {
            if (gravityDirection == Vector3.down)
            {
                HandleInput(controls.left, controls.GetGpButtonStateHarmless(controls.GP_left), ref direction, Quaternion.Euler(0, 270, 90), Vector3.left);
                HandleInput(controls.right, controls.GetGpButtonStateHarmless(controls.GP_right), ref direction, Quaternion.Euler(0, 90, 90), Vector3.right);
            }
            else if (gravityDirection == Vector3.up)
            {
                HandleInput(controls.left, controls.GetGpButtonStateHarmless(controls.GP_left), ref direction, Quaternion.Euler(0, 90, 270), Vector3.right);
                HandleInput(controls.right, controls.GetGpButtonStateHarmless(controls.GP_right), ref direction, Quaternion.Euler(0, 270, 270), Vector3.left);
            }
            else if (gravityDirection == Vector3.left)
            {
                HandleInput(controls.left, controls.GetGpButtonStateHarmless(controls.GP_left), ref direction, Quaternion.Euler(270, 0, 0), Vector3.up);
                HandleInput(controls.right, controls.GetGpButtonStateHarmless(controls.GP_right), ref direction, Quaternion.Euler(90, 0, 0), Vector3.down);
            }
            else if (gravityDirection == Vector3.right)
            {
                HandleInput(controls.left, controls.GetGpButtonStateHarmless(controls.GP_left), ref direction, Quaternion.Euler(90, 180, 0), Vector3.down);
                HandleInput(controls.right, controls.GetGpButtonStateHarmless(controls.GP_right), ref direction, Quaternion.Euler(280, 180, 0), Vector3.up);
            }
        }
        else
        {
            // Without goodControlls, sideways gravity is steered with the up/down keys instead of
            // left/right, and under upward gravity right is checked before left.
            if (gravityDirection == Vector3.down)
            {
                HandleInput(controls.left, controls.GetGpButtonStateHarmless(controls.GP_left), ref direction, Quaternion.Euler(0, 270, 90), Vector3.left);
                HandleInput(controls.right, controls.GetGpButtonStateHarmless(controls.GP_right), ref direction, Quaternion.Euler(0, 90, 90), Vector3.right);
            }
            else if (gravityDirection == Vector3.up)
            {
                HandleInput(controls.right, controls.GetGpButtonStateHarmless(controls.GP_right), ref direction, Quaternion.Euler(0, 90, 270), Vector3.right);
                HandleInput(controls.left, controls.GetGpButtonStateHarmless(controls.GP_left), ref direction, Quaternion.Euler(0, 270, 270), Vector3.left);
            }
            else if (gravityDirection == Vector3.left)
            {
                HandleInput(controls.up, controls.GetGpButtonStateHarmless(controls.GP_up), ref direction, Quaternion.Euler(270, 0, 0), Vector3.up);
                HandleInput(controls.down, controls.GetGpButtonStateHarmless(controls.GP_down), ref direction, Quaternion.Euler(90, 0, 0), Vector3.down);
            }
            else if (gravityDirection == Vector3.right)
            {
                HandleInput(controls.down, controls.GetGpButtonStateHarmless(controls.GP_down), ref direction, Quaternion.Euler(90, 180, 0), Vector3.down);
                HandleInput(controls.up, controls.GetGpButtonStateHarmless(controls.GP_up), ref direction, Quaternion.Euler(280, 180, 0), Vector3.up);
            }
        }

        HandleGravityMovement();

        // Jump input is only latched here; FixedUpdate consumes it so the impulse is applied in
        // the physics step.
        if (Input.GetKeyDown(controls.jump) || controls.GetGpButtonStateHarmless(controls.GP_jump))
        {
            shouldJump = true;
        }

        RaycastHit hit;
        // The ray reaches one unit past this frame's step: with moveSpeed 10, deltaTime 0.02 and
        // one key held, the step is 0.2 and the ray 1.2, and any hit on collisionLayers cancels
        // the whole move.
        if (!Physics.Raycast(transform.position, direction, out hit, direction.magnitude * moveSpeed * Time.deltaTime + 1f, collisionLayers))
        {
            transform.Translate(direction * moveSpeed * Time.deltaTime, Space.World);
        }
    }

    void FixedUpdate()
    {
        Vector3 gravityDirection = (gravitySource.position - transform.position).normalized;
        if (shouldJump)
        {
            Jump(gravityDirection);
        }
        // Cleared after every physics step, so presses seen in several Updates before one step
        // give at most one jump.
        shouldJump = false;
    }

    /// <summary>
    /// Keyboard and gamepad add separately, so holding both for one side doubles the step
    /// (direction magnitude 2); opposite sides cancel to zero while the mesh keeps the rotation of
    /// the later call.
    /// </summary>
    void HandleInput(KeyCode key, bool gamepadButton, ref Vector3 direction, Quaternion rotation, Vector3 move)
    {
        if (Input.GetKey(key))
        {
            mesh.transform.rotation = rotation;
            direction += move;
        }

        if (gamepadButton)
        {
            mesh.transform.rotation = rotation;
            direction += move;
        }
    }

    void HandleGravityMovement()
    {
        Vector3 currentGravityDirection = (gravitySource.position - transform.position).normalized;

        // A keyboard press switches gravity even when it already points that way, while the
        // gamepad only does so when the direction differs; the mesh turns only while a jump
        // remains, matching the guard in ChangeGravity.
        if ((Input.GetKeyDown(controls.gravity_up) || (controls.GetGpButtonState(controls.GP_gravity_up) && currentGravityDirection != Vector3.up)))
        {
            if (jumpCount < maxJumps)
            {
                mesh.transform.rotation = Quaternion.Euler(0, 90, -90);
            }
            ChangeGravity(Vector3.up);
        }

        if ((Input.GetKeyDown(controls.gravity_down) || (controls.GetGpButtonState(controls.GP_gravity_down) && currentGravityDirection != Vector3.down)))
        {
            if (jumpCount < maxJumps)
            {
                mesh.transform.rotation = Quaternion.Euler(0, -90, 90);
            }
            ChangeGravity(Vector3.down);
        }

        if ((Input.GetKeyDown(controls.gravity_left) || (controls.GetGpButtonState(controls.GP_gravity_left) && currentGravityDirection != Vector3.left)))
        {
            if (jumpCount < maxJumps)
            {
                mesh.transform.rotation = Quaternion.Euler(-90, 0, 0);
            }
            ChangeGravity(Vector3.left);
        }

        if ((Input.GetKeyDown(controls.gravity_right) || (controls.GetGpButtonState(controls.GP_gravity_right) && currentGravityDirection != Vector3.right)))
        {
            if (jumpCount < maxJumps)
            {
                mesh.transform.rotation = Quaternion.Euler(90, 0, -180);
            }
            ChangeGravity(Vector3.right);
        }
    }

    /// <summary>
    /// Placing gravitySource five units from the player along the new axis makes the next
    /// normalized (gravitySource - position) equal that axis; each switch spends one of maxJumps.
    /// </summary>
    void ChangeGravity(Vector3 direction)
    {
        if (jumpCount < maxJumps)
        {
            jumpCount++;
            gravitySource.position = transform.position + direction.normalized * 5f;
        }
    }

    /// <summary>
    /// The impulse pushes opposite to gravity; if gravity matches no axis, jumpDirection stays zero
    /// yet a jump is still counted.
    /// </summary>
    void Jump(Vector3 gravityDirection)
    {
        if (jumpCount < maxJumps)
        {
            Vector3 jumpDirection = Vector3.zero;

            if (gravityDirection == Vector3.down)
            {
                jumpDirection = Vector3.up;
            }
            else if (gravityDirection == Vector3.up)
            {
                jumpDirection = Vector3.down;
            }
            else if (gravityDirection == Vector3.left)
            {
                jumpDirection = Vector3.right;
            }
            else if (gravityDirection == Vector3.right)
            {
                jumpDirection = Vector3.left;
            }

            rb.AddForce(jumpDirection * jumpForce, ForceMode.Impulse);
            jumpCount++;
        }
        shouldJump = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        Vector3 currentGravityDirection = (gravitySource.position - transform.position).normalized;
        // A contact resets jumps when its normal lies within 60 degrees of the direction opposite
        // gravity (dot above 0.5), so walls and ceilings relative to the current gravity do not
        // refill jumps.
        foreach (ContactPoint contact in collision.contacts)
        {
            Vector3 collisionNormal = contact.normal;

            if (currentGravityDirection == Vector3.down && Vector3.Dot(collisionNormal, Vector3.up) > 0.5f)
            {
                ResetJumps();
            }
            else if (currentGravityDirection == Vector3.up && Vector3.Dot(collisionNormal, Vector3.down) > 0.5f)
            {
                ResetJumps();
            }
            else if (currentGravityDirection == Vector3.left && Vector3.Dot(collisionNormal, Vector3.right) > 0.5f)
            {
                ResetJumps();
            }
            else if (currentGravityDirection == Vector3.right && Vector3.Dot(collisionNormal, Vector3.left) > 0.5f)
            {
                ResetJumps();
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        isGrounded = false;
    }

    void ResetJumps()
    {
        isGrounded = true;
        jumpCount = 0;
    }
}
