using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class build_blocks : MonoBehaviour
{
    // stores all block gameobject ids
    public GameObject block_holder;
    
    // player prefab
    public GameObject player;
    
    void Start()
    {
        // Default level used when no "level" pref is saved: a player spawn marker, a row break,
        // then three cells.
        string default_level = @"
                {1}|{0}|[1,1]|[1,1]|[1,1]
            ".Replace("[2]", "[3]");
        build_world(PlayerPrefs.GetString("level", default_level));
    }
    
    public void build_world(string blueprints)
    {
        // All whitespace, tabs and line breaks are stripped, so a blueprint may be laid out over
        // many lines.
        blueprints = blueprints.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
        // Tokens are separated by '|'; an empty token, such as from a trailing '|', throws on
        // row[0] below.
        string[] rows = blueprints.Split('|');
        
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
        // Row objects are named by child count, so the first row is "1" and later rows count up
        // from there.
        temp.name = level.transform.childCount.ToString();
        
        // row loop
        foreach (string row in rows)
        {
            // checks if row that starts with '[' (list)
            if (row[0] == '[')
            {
                // get icons in list
                int[] icons = row.Substring(1, row.Length -2).Split(',').Select(s => int.Parse(s)).ToArray();
                
                // increment old position
                spawn_pos.Set(spawn_pos.x + 1, spawn_pos.y, spawn_pos.z);
                
                // spawn block
                GameObject new_block = block_holder.GetComponent<blocks>().spawn_block(icons[0], 
                        spawn_pos, rotation, temp);
                
                // if icon has an effect then set
                if (icons.Length == 2)
                {
                    new_block.GetComponent<details>().effect = icons[1];
                }
                else
                {
                    new_block.GetComponent<details>().effect = 0;
                }
                
                // lets block know the effect has been set and ready to use
                new_block.GetComponent<details>().set = true;
            }
            
            // checks if row that starts with '{' (row)
            else if (row[0] == '{')
            {
                // get icons in list
                int[] icons = row.Substring(1, row.Length - 1).Remove(row.Length - 2).Split(',').Select(s => int.Parse(s)).ToArray();
                
                switch (icons[0])
                {
                    // '{0}' move on to next row
                    case 0:
                        // Row break resets x to 0 and moves down one unit, so rows stack downward
                        // in y.
                        spawn_pos.Set(0, spawn_pos.y - 1, spawn_pos.z);
                        temp = new GameObject();
                        temp.transform.SetParent(level.transform);
                        temp.name = level.transform.childCount.ToString();
                        break;
                    
                    // '{1}' spawn at position
                    case 1:
                        
                        // set spawn position
                        // Player spawns one unit above the last placed cell, which is at x = 0 if
                        // used at the start of a row.
                        Vector3 pos = new Vector3(spawn_pos.x, spawn_pos.y + 1, spawn_pos.z);
                        
                        // spawn
                        GameObject new_player = Instantiate(player, pos, rotation);
                        // Assumes the player prefab has at least two children and that the second
                        // carries a details component.
                        new_player.name = player.transform.GetChild(1).GetComponent<details>().name;
                        break;
                    
                    // default ignore unused ids
                    default:
                        break;
                }
            }
        }
    }
}
