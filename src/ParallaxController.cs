using UnityEngine;
using System.Collections.Generic;

public class ParallaxController : MonoBehaviour
{
    public List<GameObject> backgrounds = new List<GameObject>();
    
    void Start()
    {
        // loops through all background layers
        foreach (Transform t in transform)
        {
            // add all layers to background list
            backgrounds.Add(t.gameObject);
        }
    }
    
    void update()
    {
        return;
    }
}
