/*
 * Every frame rebuilds a debug readout of connected input device names, a fixed list of
 * PlayerPrefs string values and the persistent data path, written to debug_text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

public class display : MonoBehaviour
{
    public TMP_Text debug_text;
    
    string[] prefs = 
    {
        "newest_pushed_button",
        "newest_released_button",
        "current_fps",
        "max_fps",
        "message",
        "selected",
        "discord_details",
        "discord_state"
    };
    
    void Update()
    {
        string text = "";
        string devices = "current gamepads: ";
        foreach (var device in InputSystem.devices) 
        {
            // Names are appended with no separator.
            devices += device.displayName;
        }
        
        text += devices + '\n';
        
        foreach (string key in prefs)
        {
            // Keys never set read back as empty.
            text += key + ": " + PlayerPrefs.GetString(key) + '\n';
        }
        
        text += "data_path: " + Application.persistentDataPath;
        
        debug_text.text = text;
    }
}
