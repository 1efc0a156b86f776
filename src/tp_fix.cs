using UnityEngine;

public class tp_fix : MonoBehaviour
{
    // current teleport destination
    public Vector3 teleportDestination = Vector3.zero;

    // gets wall facing direction
    private Vector3 wallDirection;
    
    void Start()
    {
        DetermineWallDirection();
    }

    /// <summary>
    /// Snaps the forward vector to its dominant world axis; ties between axes fall through to the y
    /// branch.
    /// </summary>
    private void DetermineWallDirection()
    {
        // calculate absolute values of the wall's forward direction
        float absX = Mathf.Abs(transform.forward.x);
        float absY = Mathf.Abs(transform.forward.y);
        float absZ = Mathf.Abs(transform.forward.z);

        // find the largest component to determine the wall's facing direction
        if (absX > absZ && absX > absY)
        {
            wallDirection = transform.forward.x > 0 ? Vector3.right : Vector3.left;
        }
        
        else if (absZ > absX && absZ > absY)
        {
            wallDirection = transform.forward.z > 0 ? Vector3.forward : Vector3.back;
        }
        
        else
        {
            wallDirection = transform.forward.y > 0 ? Vector3.up : Vector3.down;
        }
        
        // Computed once in Start, so rotating the wall later leaves the stored direction stale.
        return;
    }
    
    // calculates if the rigidbody is inside of the block
    private void OnTriggerStay(Collider other)
    {
        // Runs every physics step while the collider overlaps the trigger, so the teleport fires
        // as soon as the check passes.
        if (IsObjectFullyThrough(other))
        {
            // Moves the transform directly; a non-kinematic rigidbody may keep its velocity after
            // the jump.
            other.transform.position = teleportDestination;
            Debug.Log(other.gameObject.name + " teleported to " + teleportDestination);
        }
    }

    /// <summary>
    /// Fully through means the whole collider lies past the wall's pivot on the side it faces.
    /// </summary>
    private bool IsObjectFullyThrough(Collider other)
    {
        Bounds bounds = other.bounds;

        // check each face of the wall to determine if the object is fully through
        if (wallDirection == Vector3.forward || wallDirection == Vector3.back)
        {
            // True once the whole collider has passed the wall's pivot along z, e.g. facing forward,
            // pivot z = 2 and bounds min z = 2.1.
            return wallDirection.z > 0 ? bounds.min.z > transform.position.z : bounds.max.z < transform.position.z;
        }
        else if (wallDirection == Vector3.left || wallDirection == Vector3.right)
        {
            return wallDirection.x > 0 ? bounds.min.x > transform.position.x : bounds.max.x < transform.position.x;
        }
        else if (wallDirection == Vector3.up || wallDirection == Vector3.down)
        {
            return wallDirection.y > 0 ? bounds.min.y > transform.position.y : bounds.max.y < transform.position.y;
        }

        return false;
    }
}
