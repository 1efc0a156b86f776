/*
 * Drives the level editor scene and checks its grid of edit blocks, the selection by keys and
 * gamepad, adding and deleting blocks and rows, lifting a block to change its block id and effect,
 * the details text and the camera. Each test may set a blueprint with Level, builds the editor
 * with Scenes.Editor, then calls Run with input strings and reads the scene back through Find, the
 * Cell helper and editor_controller's selection fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : SceneTest
{
    /// <summary>
    /// Looked up anew on each use rather than cached, so it reads the controller of the scene the
    /// current test built.
    /// </summary>
    static editor_controller Controller => GameObject.Find("editor_controller").GetComponent<editor_controller>();

    /// <summary>
    /// Cells are reached as level, then row y, then block x, so Cell(x, y) is the x-th edit block
    /// of the y-th row.
    /// </summary>
    static Transform Cell(int x, int y) => Find("level").GetChild(y).GetChild(x);

    /// <summary>
    /// One entry per row, in child order; the blueprint of the first test gives { 2, 1 }.
    /// </summary>
    static int[] RowLengths() => Find("level").Cast<Transform>().Select(r => r.childCount).ToArray();

    static Color Outline(int x, int y) => Cell(x, y).Find("outline").GetComponent<SpriteRenderer>().color;

    [Fact]
    public void Level_opens_with_one_edit_block_per_cell_and_its_icon()
    {
        // As the asserts below read it: the first two cells form row 0, {1} turns the grass before
        // it into the spawn (its effect becomes 1), {0} starts row 1, and row 1 holds the brick.
        Level("[0,0]|[1,0]|{1}|{0}|[2,0]");
        Scenes.Editor();
        Run("", "");
        Assert.Equal(new[] { 2, 1 }, RowLengths());
        // Cells sit at (x + 1, -y, 0), so Cell(0, 1) is at (1, -1, 0).
        Assert.Equal(new Vector3(1f, -1f, 0f), Cell(0, 1).position);
        edit_block_deets grass = Cell(1, 0).GetComponent<edit_block_deets>();
        Assert.Equal((1, 1), (grass.block, grass.effect));
        // The second child of each cell is named after its block id: 0 stone, 1 grass, 2 brick.
        Assert.Equal(new[] { "stone", "grass", "brick" }, new[] { Cell(0, 0), Cell(1, 0), Cell(0, 1) }.Select(c => c.GetChild(1).name).ToArray());
        Assert.Equal("grass_spawn", Cell(1, 0).GetChild(1).GetChild(0).GetComponent<Renderer>().material.mainTexture.name);
    }

    [Fact]
    public void Selection_moves_inside_the_rows_and_is_shown()
    {
        Level("[0,0]|[0,0]|{0}|[0,0]");
        Scenes.Editor();
        Run("", "D", "");
        // One D frame between idle frames moves the selection one cell right.
        Assert.Equal((1, 0), (Controller.selected_x, Controller.selected_y));
        Assert.Equal(Color.red, (object)Outline(1, 0));
        Assert.Equal(Color.white, (object)Outline(0, 0));
        Assert.Equal("1, 0 edit_block(Clone)", PlayerPrefs.GetString("selected"));
        Assert.Same(Cell(1, 0), GameObject.Find("Camera").GetComponent<editer_camera>().target);
        // no block below x = 1, nothing right of it, nothing above row 0
        Run("S", "", "D", "", "W", "");
        Assert.Equal((1, 0), (Controller.selected_x, Controller.selected_y));
        // From (1, 0), the first A reaches x = 0 and the second stays there; the first S reaches
        // row 1, the last row, and the second stays there.
        Run("A", "", "A", "", "S", "", "S", "");
        Assert.Equal((0, 1), (Controller.selected_x, Controller.selected_y));
    }

    [Fact]
    public void Blocks_and_rows_are_added_and_deleted_but_never_the_selected_ones()
    {
        Scenes.Editor();
        // The default editor level holds one block; two K presses make three, and the newest sits
        // at x = 2 + 1 = 3.
        Run("", "K", "", "K", "");
        Assert.Equal(new[] { 3 }, RowLengths());
        Assert.Equal(new Vector3(3f, 0f, 0f), Cell(2, 0).position);
        // With the selection on block 0, M takes one block away, leaving two.
        Run("M", "");
        Assert.Equal(new[] { 2 }, RowLengths());
        // D moves the selection to x = 1, then J adds a second row, also of two blocks.
        Run("D", "", "J", "");
        Assert.Equal(new[] { 2, 2 }, RowLengths());
        Assert.Equal(new Vector3(2f, -1f, 0f), Cell(1, 1).position);
        Run("N", "");
        Assert.Equal(new[] { 2 }, RowLengths());
        // The selection is now at (1, 0), the last block of the only row, so neither M nor N
        // changes the rows.
        Run("M", "", "N", "");
        Assert.Equal(new[] { 2 }, RowLengths());
    }

    [Fact]
    public void Lifted_block_changes_its_block_and_effect_and_drops_back()
    {
        Scenes.Editor();
        // C lifts the selected block, W raises its block id from 0 to 1, D raises its effect from
        // 0 to 1, and X drops it back.
        Run("", "C", "", "W", "", "D", "", "X", "");
        edit_block_deets deets = Cell(0, 0).GetComponent<edit_block_deets>();
        Assert.Equal((1, 1), (deets.block, deets.effect));
        Assert.Equal("grass", Cell(0, 0).GetChild(1).name);
        Assert.Equal(0f, Cell(0, 0).position.z);
        // The icon sits half a unit to the right of its cell at (1, 0, 0) and half a unit below
        // it.
        Assert.Equal(new Vector3(1.5f, -0.5f, 0f), Cell(0, 0).GetChild(1).position);
    }

    [Fact]
    public void Block_id_and_effect_stay_in_range()
    {
        Scenes.Editor();
        // S and A at 0 change nothing, W gives block 1, and three D presses leave the effect at 1.
        Run("", "C", "", "S", "", "A", "", "W", "", "D", "", "D", "", "D", "");
        edit_block_deets deets = Cell(0, 0).GetComponent<edit_block_deets>();
        Assert.Equal((1, 1), (deets.block, deets.effect));
        // Three more W presses stop at block 2, and the effect reads 0 there.
        Run("W", "", "W", "", "W", "");
        Assert.Equal((2, 0), (deets.block, deets.effect));
        Assert.True(Cell(0, 0).position.z < 0f, "still lifted");
    }

    [Fact]
    public void Details_panel_shows_the_selected_block()
    {
        Level("[0,0]|[1,1]");
        Scenes.Editor();
        // D selects the cell at x = 1, which the blueprint gives as [1,1].
        Run("", "D", "", "");
        Assert.Equal("Block ID: 1\nBlock Name: grass\nBlock Desc: Grass that marks the player's spawn.\nEffect ID: 1\nX: 1\nY: 0\n",
            Find("editor_controller/ui").GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void Editor_camera_springs_to_the_selected_block()
    {
        Scenes.Editor();
        Run("", "120*");
        // After 120 idle frames the camera sits at the selected cell (1, 0, 0) plus (0, 5, -10).
        Assert.True((Find("Camera").position - new Vector3(1f, 5f, -10f)).magnitude < 0.1f);
    }

    // notes the frame of each move of the selection
    class Moves : MonoBehaviour
    {
        public readonly List<int> frames = new List<int>();
        int frame;

        /// <summary>
        /// In these tests selected_x only grows, one cell at a time, so each step past the list's
        /// count appends the current frame index; frames[i] is the frame on which it reached i + 1,
        /// counted from when the component was added.
        /// </summary>
        void LateUpdate()
        {
            if (Controller.selected_x > frames.Count)
            {
                frames.Add(frame);
            }
            frame++;
        }
    }

    [Fact]
    public void Held_pad_button_moves_once_then_repeats_ever_faster_after_a_second()
    {
        // Twenty cells in one row leave room for every move within 200 frames.
        Level(string.Join("|", Enumerable.Repeat("[0,0]", 20)));
        Scenes.Editor();
        List<int> moves = new GameObject().AddComponent<Moves>().frames;
        // the host plugs the pad in before the first frame, though the stick is first held after idle frames
        Run("5*", "200*pad:Left Stick Right");
        // The first move comes on the first held frame, frame 5, after five idle frames.
        Assert.Equal(5, moves[0]);
        Assert.True(moves[1] >= 65, "no repeat within the first second");
        // 0.5 s, 0.25 s, 0.125 s, 0.0625 s, then 0.05 s at 60 frames a second
        Assert.Equal(new[] { 30, 15, 8, 4, 3, 3 }, moves.Skip(1).Zip(moves.Skip(2), (a, b) => b - a).Take(6).ToArray());
    }

    [Fact]
    public void Pad_plugged_in_late_repeats_and_a_release_during_the_wait_gives_no_press()
    {
        Level(string.Join("|", Enumerable.Repeat("[0,0]", 20)));
        Scenes.Editor();
        // the scripts poll the pad's bindings while none is connected
        Run("70*");
        // one press, held 70 frames: released before the first repeat
        Run("5*", "70*pad:Left Stick Right", "100*");
        // Held for 70 frames with no repeat, then 100 idle frames: the selection moved only once.
        Assert.Equal(1, Controller.selected_x);
        Run("200*pad:Left Stick Right");
        Assert.True(Controller.selected_x > 4, "the held stick repeats");
    }
}
