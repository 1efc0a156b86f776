/*
 * Block and effect indices of one editor cell.
 */
using UnityEngine;

public class edit_block_deets : MonoBehaviour
{
    public int block;
    public int effect;
}
