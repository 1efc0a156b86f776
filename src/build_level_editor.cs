/*
 * Rebuilds the stored level string as a grid of editable cells under a new object named "level",
 * with one child object per row. Tokens split on '|': "[block,effect]" adds a cell one unit right
 * of the last, "{0}" starts a row one unit lower, and any other "{n}" sets the effect of the last
 * cell spawned.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class build_level_editor : MonoBehaviour
{
    // stores the level block
    public GameObject edit_block;
    private GameObject current_block;
    
    void Start()
    {
        // Whitespace and line breaks are stripped first, so tokens may span lines.
        string[] rows = PlayerPrefs.GetString("level", "[0,0]").Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "").Split('|');
        
        // rotation variable
        Quaternion rotation = Quaternion.identity;
        
        // position variable
        Vector3 spawn_pos = Vector3.zero;
        
        // parent object
        GameObject level = new GameObject();
        level.name = "level";
        
        // first row
        GameObject temp = new GameObject();
        temp.transform.SetParent(level.transform);
        // Rows are named by child count after parenting, so the first is "1".
        temp.name = level.transform.childCount.ToString();
        
        // row loop
        foreach (string row in rows)
        {
            // checks if row that starts with '[' (list)
            if (row[0] == '[')
            {
                // get icons in list
                int[] icons = row.Substring(1, row.Length - 2).Split(',').Select(s => int.Parse(s)).ToArray();
                
                // increment old position
                spawn_pos.Set(spawn_pos.x + 1, spawn_pos.y, spawn_pos.z);
                
                // spawn block
                current_block = spawn_editor_block(edit_block, spawn_pos, rotation, temp);
                
                // seths object "effect" icon
                current_block.GetComponent<edit_block_deets>().block = icons[0];
                // A list token carries the block index first and the effect second, e.g. "[3,2]"
                // gives block 3, effect 2.
                current_block.GetComponent<edit_block_deets>().effect = icons[1];
            }
            
            // checks if row that starts with '{' (row)
            else if (row[0] == '{')
            {
                // get icons in list
                int[] icons = row.Substring(1, row.Length - 1).Remove(row.Length - 2).Split(',').Select(s => int.Parse(s)).ToArray();
                
                // The substring drops '{' and Remove drops '}', e.g. "{0}" becomes "0"; a 0 resets
                // x so the next cell lands at x = 1, one row lower.
                if(icons[0] == 0)
                {
                    spawn_pos.Set(0, spawn_pos.y - 1, spawn_pos.z);
                    temp = new GameObject();
                    temp.transform.SetParent(level.transform);
                    temp.name = level.transform.childCount.ToString();
                    continue;
                }
                
                // sets block effect id
                current_block.GetComponent<edit_block_deets>().effect = icons[0];
            }
        }
    }
    /// <summary>
    /// Instantiates the cell prefab and parents it under the given row object.
    /// </summary>
    GameObject spawn_editor_block(GameObject edit_block, Vector3 position, Quaternion rotation, GameObject parent)
    {
        GameObject temp = Instantiate(edit_block, position, rotation);
        temp.transform.SetParent(parent.transform);
        return temp;
    }
}
