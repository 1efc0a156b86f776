/*
 * Seeds max_fps with 60 when unset, then applies the stored value as the target frame rate.
 */
using UnityEngine;

public class frameLimiter : MonoBehaviour
{
    private void Start()
    {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("max_fps", "")))
        {
            PlayerPrefs.SetString("max_fps", "60");
        }
        Application.targetFrameRate = int.Parse(PlayerPrefs.GetString("max_fps", "60"));
    }
}
