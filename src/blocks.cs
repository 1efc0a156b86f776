using UnityEngine;

public class blocks : MonoBehaviour
{
    // maps block IDs to game objects
    public GameObject[] block_holder;
    
    // spawns block of 'id' at 'position' with 'rotation'
    public GameObject spawn_block(int id, Vector3 position, Quaternion rotation, GameObject parent)
    {
        // if block not within range then set to 1
        if (id >= block_holder.Length)
        {
            // Negative IDs are not caught here and will throw on the array index below.
            log.message.log("Improper block ID: " + id + ", defaulting to 1");
            id = 1;
        }
        
        // spawn_block
        GameObject temp = Instantiate(block_holder[id], position, rotation);
        // Parent must be non-null; a null parent throws here after the block has already been
        // instantiated.
        temp.transform.SetParent(parent.transform);
        
        // set name from details script
        temp.name = block_holder[id].GetComponent<details>().name;
        
        return temp;
    }
}
