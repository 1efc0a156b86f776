using UnityEngine;

public class fps_cont : MonoBehaviour
{
    // intern var
    private float fps;
    
    void Update()
    {
        // Zero delta time would give infinity; at 16.7 ms this gives about 59.9, which rounds to
        // 60.
        fps = (1.0f / Time.deltaTime);
        // round whole numbers only
        fps = Mathf.Round(fps);
        // store into player prefs for debug screen
        PlayerPrefs.SetString("current_fps", fps.ToString());
    }
}
