using UnityEngine;

public class edit_block_display : MonoBehaviour
{
    // object to show what the block affect is
    public GameObject block_spawner;
    
    /// <summary>
    /// Start spawns the icon at z = 0; UpdateDisplay spawns it at z = -1 to match the lifted block.
    /// </summary>
    void Start()
    {
        // destroys icon before spawning new one (stacking prevention)
        if (transform.childCount > 1)
        {
            // The old icon only goes away at the end of the frame, so briefly both exist as
            // children.
            Destroy(transform.GetChild(1).gameObject);
        }
        
        // get deets block component from self
        GameObject display = block_spawner.GetComponent<blocks>().spawn_block(
            GetComponent<edit_block_deets>().block,
            new Vector3(transform.position.x + 0.5f, transform.position.y -0.5f, 0),
            transform.rotation,
            transform.gameObject
        );
        display.GetComponent<details>().effect = transform.GetComponent<edit_block_deets>().effect;
        // Marks the icon ready so details.Update applies the chosen effect.
        display.GetComponent<details>().set = true;
    }
    
    public void UpdateDisplay() 
    {
        // destroys icon before spawning new one (stacking prevention)
        if (transform.childCount > 1)
        {
            Destroy(transform.GetChild(1).gameObject);
        }
        
        // get deets block component from self
        GameObject display = block_spawner.GetComponent<blocks>().spawn_block(
            GetComponent<edit_block_deets>().block,
            new Vector3(transform.position.x + 0.5f, transform.position.y -0.5f, -1),
            transform.rotation,
            transform.gameObject
        );
        display.GetComponent<details>().effect = transform.GetComponent<edit_block_deets>().effect;
        display.GetComponent<details>().set = true;
    }
}
