/*
 * Runs the level editor over the cells under "level", addressing a cell as row selected_y among
 * level's children and column selected_x within that row. Update waits for level, selects a cell,
 * then routes input by mode: in mode 0 keys move the selection or add and remove cells and rows;
 * the select key pushes the cell back and sets mode 1, where keys edit its block and effect until
 * deselect restores z = 0. Each selection is written to PlayerPrefs "selected", the editor camera
 * target and the details_display fields.
 */
using UnityEngine;

public class editor_controller : MonoBehaviour
{
    /// <summary>
    /// Null until Select finds an in-range cell; Update calls Select while it stays null.
    /// </summary>
    public GameObject selected_block;
    private details_display ui;
    public GameObject player;
    
    // scene camera
    private GameObject camera;
    
    // level block
    public GameObject edit_block;
    private GameObject level;
    /// <summary>
    /// Zero-based child index of the cell within its row.
    /// </summary>
    public int selected_x;
    /// <summary>
    /// Zero-based child index of the row under level, so row 0 is the row named "1".
    /// </summary>
    public int selected_y;
    
    // spawnable blocks gameobject
    public GameObject blockSpawner;
    
    // editor mode
    private int mode = 0; // 0 = x | 1 = y
    
    // player controlls
    private playerControlls controls;
    
    // returns true if the block sits at depth 0
    public bool is_down(GameObject selected_block)
    {
        // Compares world z exactly with 0; the select step moves the cell off 0 and deselect
        // writes 0 back, which is how the two modes are told apart.
        if (selected_block.transform.position.z == 0f)
        {
            return true;
        }
        
        return false;
    }
    
    void Start()
    {
        // display object
        ui = GameObject.Find("editor_controller/ui").GetComponent<details_display>();
        
        // player
        controls = player.transform.GetChild(0).GetComponent<playerControlls>();
        
        // level holder
        level = GameObject.Find("level");
        // Unity does not fix Start order across objects, so level may not exist yet; a null here
        // is retried in Update.
        camera = GameObject.Find("Camera");
        
        if (level != null)
        {
            log.message.log(level.name + " found");
        }
        else
        {
            log.message.log("level not found, will keep looking");
        }
    }
    
    void Update()
    {
        if (level == null)
        {
            level = GameObject.Find("level");
            if (level != null)
            {
                log.message.log(level.name + " found");
            }
        }
        else
        {
            //selected block warning
            if (selected_block == null)
            {
                // Select leaves selected_block null when the indices are out of range, so this
                // retries every frame.
                Select();
            }
            else
            {
                // Navigation runs only in mode 0 with the cell and its child 0 both at z = 0; any
                // other state sends input to changeBlock.
                if (mode == 0  &&  is_down(selected_block) && is_down(selected_block.transform.GetChild(0).gameObject))
                {
                    changeSelection();
                }
                else
                {
                    changeBlock();
                }
            }
        }
    }
    
    //selects a block
    void Select()
    {
        // checks if block exists
        if (selected_y >= 0 && selected_y < level.transform.childCount &&
            selected_x >= 0 && selected_x < level.transform.GetChild(selected_y).childCount)
        {
            // gets selected block
            selected_block = level.transform.GetChild(selected_y).GetChild(selected_x).gameObject;
            
            // outline
            selected_block.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.red;
            
            // stores block data
            PlayerPrefs.SetString("selected", (
                    selected_x.ToString() 
                    + ", " 
                    + selected_y.ToString() 
                    + " " 
                    + selected_block.name
                )
            );
            
            // make camera look at block
            camera.GetComponent<editer_camera>().target = selected_block.transform;
            
            updateDisplay();
        }
    }
    
    /// <summary>
    /// Restores the outline colour and clears the "selected" pref but keeps selected_block, which
    /// the following Select overwrites.
    /// </summary>
    void DeSelect()
    {
        if (selected_block != null)
        {
            Transform outline = selected_block.transform.Find("outline");
            if (outline != null)
            {
                outline.GetComponent<SpriteRenderer>().color = Color.white;
            }
            PlayerPrefs.SetString("selected", "");
        }
    }
    
    void changeSelection()
    {
        bool changed = false;
        
        //start changing block data
        if (Input.GetKeyDown(controls.selectBlock) || controls.GetGpButtonState(controls.GP_selectBlock))
        {
            // Moving the cell one unit back makes is_down false at once, so the movement checks
            // below fail this frame and, with mode 1, later input goes to changeBlock.
            selected_block.transform.Translate(Vector3.back);
            mode = 1;
        }
        
        if (Input.GetKeyDown(controls.left) || controls.GetGpButtonState(controls.GP_left))
        {
            // changes block selection
            if (is_down(selected_block) && selected_x >= 1)
            {
                selected_x--;
                changed = true;
            }
        }
        
        if ((Input.GetKeyDown(controls.right) || controls.GetGpButtonState(controls.GP_right)) && is_down(selected_block))
        {
            // Moves right only while another cell follows; with 4 cells and selected_x = 3, 3 > 3
            // fails.
            if (level.transform.GetChild(selected_y).childCount - 1 > selected_x)
            {
                selected_x++;
                changed = true;
            }
        }
        
        if (Input.GetKeyDown(controls.up) || controls.GetGpButtonState(controls.GP_up))
        {
            // Moving up needs the row above to hold at least selected_x + 1 cells so the column
            // stays valid; e.g. x = 5 with 5 cells above is refused.
            if (is_down(selected_block) && selected_y > 0 && level.transform.GetChild(selected_y - 1).childCount > selected_x)
            {
                selected_y--;
                changed = true;
            }
        }
        
        if (Input.GetKeyDown(controls.down) || controls.GetGpButtonState(controls.GP_down))
        {
            // Same length rule for the row below, which must also exist.
            if (is_down(selected_block) && 
                level.transform.childCount - 1 >= selected_y + 1 && 
                level.transform.GetChild(selected_y + 1).childCount > selected_x)
            {
                selected_y++;
                changed = true;
            }
        }
        
        // spawn blocks
        if (Input.GetKeyDown(controls.BlockAddX) || controls.GetGpButtonState(controls.GP_BlockAddX))
        {
            // existing level
            
            // get last child
            Transform last = level.transform.GetChild(selected_y).GetChild(level.transform.GetChild(selected_y).childCount -1);
            
            //prep new object
            Vector3 spawn_pos = new Vector3(last.position.x + 1, last.position.y, last.position.z);
            // The new cell goes one unit right of the row's last child at the same height and
            // depth, and parenting appends it as the new last child.
            Quaternion rotation = Quaternion.identity;
            
            // spawn object
            GameObject temp = Instantiate(edit_block, spawn_pos, rotation);
            temp.transform.SetParent(level.transform.GetChild(selected_y));
        }
        
        // delete block
        if (Input.GetKeyDown(controls.BlockDelX) || controls.GetGpButtonState(controls.GP_BlockDelX))
        {
            // "thank the lord" is what i have to say for this bit of code
            if (selected_block != level.transform
                .GetChild(selected_y)
                .GetChild(
                    level.transform.GetChild(selected_y).childCount - 1
                ).gameObject
            )
            {
                // The row's last cell is removed unless it is the selected cell, so this cannot
                // destroy the selection; Destroy takes effect at the end of the frame.
                Destroy(
                    level.transform
                        .GetChild(selected_y)
                        .GetChild(
                            level.transform.GetChild(selected_y).childCount - 1
                        ).gameObject
                );
            }
            
        }
        
        // create new row
        if (Input.GetKeyDown(controls.BlockAddY) || controls.GetGpButtonState(controls.GP_BlockAddY))
        {
            log.message.log("level: "+ level.transform.childCount + "\nsected_y:"+ selected_y);
            
            // create new parent object if it doesnt exist
            if (level.transform.childCount -1 < selected_y + 1)
            {
                // Adds an empty row when none exists below, named by the new child count like the
                // loaded rows.
                GameObject temp_ = new GameObject();
                temp_.transform.SetParent(level.transform);
                temp_.name = level.transform.childCount.ToString();
            }
            
            // below level
            while (level.transform.GetChild(selected_y + 1).childCount - 1 < selected_x)
            {
                // default position
                Vector3 spawn_pos = new Vector3(1, - (selected_y + 1), 0);
                // if row exists
                if (level.transform.GetChild(selected_y + 1).childCount > 0)
                {
                    // get last child
                    Transform last = level.transform.GetChild(selected_y + 1).GetChild(level.transform.GetChild(selected_y + 1).childCount -1);
    
                    //prep new object
                    spawn_pos.Set(last.position.x + 1, last.position.y, last.position.z);
                }
                
                // Pads the row below to at least selected_x + 1 cells so moving down lands on a
                // cell; an empty row starts at x = 1, y = -(selected_y + 1). E.g. selected_x = 2
                // and an empty row gives cells at x = 1, 2, 3.
                Quaternion rotation = Quaternion.identity;
                
                // spawn object
                GameObject temp = Instantiate(edit_block, spawn_pos, rotation);
                // Parenting raises the row's childCount at once, which is what ends the loop.
                temp.transform.SetParent(level.transform.GetChild(selected_y + 1));
            }
        }
        
        // delete rows
        if (Input.GetKeyDown(controls.BlockDelY) || controls.GetGpButtonState(controls.GP_BlockDelY))
        {
            // Removes the last row unless it is the selected one; with 3 rows and selected_y = 2
            // nothing is removed.
            if (level.transform.childCount - 1 != selected_y)
            {
                Destroy(level.transform.GetChild(level.transform.childCount - 1).gameObject);
            }
        }
        // end changing block data
        
        
        
        if (changed)
        {
            // DeSelect runs first so the old cell's outline is reset before Select colours the
            // cell at the new indices.
            DeSelect();
            Select();
        }
    }
    
    void changeBlock()
    {
        bool changed = false;
        // Block prefab list from the cell's spawner, used as the upper bound for block indices.
        GameObject[] blocks = selected_block.GetComponent<edit_block_display>().block_spawner.GetComponent<blocks>().block_holder;
        
        // deselect
        if (Input.GetKeyDown(controls.DeSelectBlock) || controls.GetGpButtonState(controls.GP_DeSelectBlock))
        {
            // Puts the cell back at z = 0 and its preview child 1 back at offset (+0.5, -0.5) with
            // z = 0; mode 0 hands input back to changeSelection next frame.
            Vector3 default_ = new Vector3(selected_block.transform.position.x, selected_block.transform.position.y, 0);
            Vector3 default_icon_ = new Vector3(selected_block.transform.position.x + 0.5f, selected_block.transform.position.y - 0.5f, 0);
            selected_block.transform.position = default_;
            selected_block.transform.GetChild(1).position = default_icon_;
            mode = 0;
        }
        
        //change blocks
        // block up
        if (Input.GetKeyDown(controls.BlockChangeUp) || controls.GetGpButtonState(controls.GP_BlockChangeUp))
        {
            // Block index rises to at most blocks.Length - 1; effect resets to 0 because the new
            // block may offer fewer effects.
            if (selected_block.GetComponent<edit_block_deets>().block + 1 < blocks.Length)
            {
                selected_block.GetComponent<edit_block_deets>().block = selected_block.GetComponent<edit_block_deets>().block + 1;
                selected_block.GetComponent<edit_block_deets>().effect = 0;
                changed = true;
            }   
        }
        // block down
        if (Input.GetKeyDown(controls.BlockChangeDown) || controls.GetGpButtonState(controls.GP_BlockChangeDown))
        {
            // Block index falls no lower than 0, also resetting the effect.
            if (selected_block.GetComponent<edit_block_deets>().block > 0)
            {
                selected_block.GetComponent<edit_block_deets>().block = selected_block.GetComponent<edit_block_deets>().block - 1;
                selected_block.GetComponent<edit_block_deets>().effect = 0;
                changed = true;
            }
        }
        // effect up
        if (Input.GetKeyDown(controls.BlockChangeLeft) || controls.GetGpButtonState(controls.GP_BlockChangeLeft))
        {
            // This key lowers the effect index, stopping at 0.
            if (selected_block.GetComponent<edit_block_deets>().effect > 0)
            {
                selected_block.GetComponent<edit_block_deets>().effect = selected_block.GetComponent<edit_block_deets>().effect - 1;
                changed = true;
            }
        }
        // effect down
        if (Input.GetKeyDown(controls.BlockChangeRight) || controls.GetGpButtonState(controls.GP_BlockChangeRight))
        {
            // This key raises the effect to at most the preview's texture count minus 1, e.g. 3
            // textures allow 0 to 2; with no textures nothing changes.
            if (selected_block.GetComponent<edit_block_deets>().effect < selected_block.transform.GetChild(1).GetComponent<details>().textures.Length -1)
            {
                selected_block.GetComponent<edit_block_deets>().effect = selected_block.GetComponent<edit_block_deets>().effect + 1;
                changed = true;
            }   
        }
        
        // selected_block update
        
        if (changed == true)
        {
            // update graphics
            selected_block.GetComponent<edit_block_display>().UpdateDisplay();
            
            // update text display
            updateDisplay();
        }
    }
    
    void updateDisplay()
    {
        // Child 1 is the preview spawned by edit_block_display; without it every panel field shows
        // "no".
        if (selected_block.transform.childCount > 1)
        {
            // gets all block gameobjects
            GameObject[] blocks = blockSpawner.GetComponent<blocks>().block_holder;
            // theis blocks edit componet
            edit_block_deets deets = selected_block.GetComponent<edit_block_deets>();
            
            ui.blockNum = deets.block.ToString();
            // Name and description come from the prefab at the block index in blockSpawner's list.
            ui.blockName = blocks[deets.block].GetComponent<details>().name;
            // incase no description
            if (blocks[deets.block].GetComponent<details>().descriptions.Length > 0 && blocks[deets.block].GetComponent<details>().descriptions.Length > deets.effect)
            {
                // The description is indexed by effect only when in range; otherwise "null" is
                // shown.
                ui.blockDesc = blocks[deets.block].GetComponent<details>().descriptions[deets.effect];
            }
            else
            {
                ui.blockDesc = "null";
            }
            ui.effectNum = deets.effect.ToString();
            ui.posX = selected_x.ToString();
            ui.posY = selected_y.ToString();
        }
        else
        {
            ui.blockNum = "no";
            ui.blockName = "no";
            ui.blockDesc = "no";
            ui.effectNum = "no";
            ui.posX = "no";
            ui.posY = "no";
        }
    }
}
