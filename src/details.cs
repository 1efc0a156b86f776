using UnityEngine;

public class details : MonoBehaviour
{
    // block details
    public string name;
    public int id;
    public int effect;
    public bool set;
    
    // rotation
    public Quaternion rotation = Quaternion.identity;
    // next spawn location
    public Vector3 current_spawn_location = Vector3.zero;
    
    // block effect descriptions
    public string[] descriptions;
    
    public Texture[] textures;
    public GameObject[] alt;
    
    // change gameobject
    private void Update()
    {
        // Textures are applied every frame while set stays true; the alt branch swaps its child
        // once and clears set.
        if (set == true)
        {
            if (textures.Length != 0)
            {
                //() Dereference child and get Renderer component
                Renderer renderer = transform.GetChild(0).GetComponent<Renderer>();
                if (renderer != null)
                {
                    // change texture based on effect
                    renderer.material.mainTexture = textures[effect];
                }
            }
            else if (alt.Length != 0)
            {
                // destroy old texture
                Destroy(transform.GetChild(0).gameObject);
                
                // spawn new one
                GameObject temp = Instantiate(alt[effect], current_spawn_location, rotation);
                temp.transform.SetParent(transform);
                set = false;
            }
        }
    }
}
