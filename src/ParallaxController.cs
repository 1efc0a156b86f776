using UnityEngine;
using System.Collections.Generic;

public class ParallaxController : MonoBehaviour
{
    public List<GameObject> backgrounds = new List<GameObject>();
    
    /// <summary>
    /// Lowercase name means Unity never calls this as a lifecycle message, so the list only holds
    /// what is assigned in the inspector.
    /// </summary>
    void start()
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
