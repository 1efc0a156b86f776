/*
 * Fixed effect labels indexed by effect number.
 */
using UnityEngine;

public class effects : MonoBehaviour
{
    public string[] effect = {"null", "spawn player"};
}
