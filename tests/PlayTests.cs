/*
 * Plays the game scene from a level blueprint and checks what it builds and how the player
 * behaves: block rows, textures and spawn, walking with keys and pad, walls, gravity switched by
 * the arrow keys, jumps that share a per-landing allowance with gravity switches, the stretch
 * while falling, the following camera, the teleport wall, alt models, the test cube and the
 * parallax layers. Asserts read positions and velocities back through Find after runs of frames,
 * mostly as ranges.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : SceneTest
{
    // ten grass blocks in a row at y = 0, the player over the first
    const string Floor = "[1]|{1}|[1]|[1]|[1]|[1]|[1]|[1]|[1]|[1]|[1]";

    /// <summary>
    /// Walking, jumping and falling are checked on this child rather than on player itself.
    /// </summary>
    static Transform Body => Find("player/body");

    static string[] Names(Transform t) => t.Cast<Transform>().Select(c => c.name).ToArray();

    [Fact]
    public void Default_blueprint_builds_rows_of_blocks_and_spawns_the_player()
    {
        Scenes.Play();
        Run("");
        Transform level = Find("level");
        // Rows are named from "1", while GetChild counts from 0.
        Assert.Equal(new[] { "1", "2" }, Names(level));
        Assert.Equal(new[] { "grass", "grass", "grass" }, Names(level.GetChild(1)));
        // Third grass of the second row: (x + 1, -y, 0) with x = 2, y = 1 gives (3, -1, 0).
        Assert.Equal(new Vector3(3f, -1f, 0f), level.GetChild(1).GetChild(2).position);
        details block = level.GetChild(1).GetChild(0).GetComponent<details>();
        Assert.Equal(1, block.effect);
        Assert.True(block.set);
        Assert.Equal(new Vector3(0f, 1f, 0f), Find("player").position);
    }

    [Fact]
    public void Blueprint_ignores_white_space_breaks_rows_replaces_improper_ids_and_spawns_over_the_last_cell()
    {
        // The space, newline and tab are skipped; the brick fills row 0, {0} breaks the row, [1,1]
        // and the improper [7] fill row 1, and {1} puts the spawn over [7]'s cell.
        Level("[2] |{0}|\n\t[1,1]|[7]|{1}");
        Scenes.Play();
        Run("");
        Transform level = Find("level");
        Assert.Equal(new[] { "brick" }, Names(level.GetChild(0)));
        Assert.Equal(new[] { "grass", "grass" }, Names(level.GetChild(1)));
        Assert.Equal(new Vector3(2f, -1f, 0f), level.GetChild(1).GetChild(1).position);
        // [7] names no effect, so the replacement grass reads 0.
        Assert.Equal(0, level.GetChild(1).GetChild(1).GetComponent<details>().effect);
        Assert.Contains("Improper block ID: 7, defaulting to 1", Log);
        // The spawn is one unit above its cell: (2, -1, 0) gives (2, 0, 0).
        Assert.Equal(new Vector3(2f, 0f, 0f), Find("player").position);
    }

    [Fact]
    public void Each_block_shows_the_texture_of_its_effect()
    {
        // The same block id shows grass or grass_spawn according to its effect; the texture sits
        // on the first child of each block.
        Level("[1,0]|[1,1]|[0]");
        Scenes.Play();
        Run("");
        Assert.Equal(new[] { "grass", "grass_spawn", "stone" },
            Find("level/1").Cast<Transform>().Select(b => b.GetChild(0).GetComponent<Renderer>().material.mainTexture.name).ToArray());
    }

    [Fact]
    public void Player_walks_both_ways_with_keys_and_gamepad()
    {
        Level(Floor);
        Scenes.Play();
        // Ten idle frames let the body settle on the floor; 30 frames of D then carry it about
        // five units from x = 1.
        Run("10*", "30*D");
        Assert.InRange(Body.position.x, 5.5f, 6.5f);
        Run("30*A");
        Assert.InRange(Body.position.x, 0.5f, 1.5f);
        Run("30*pad:Left Stick Right");
        Assert.InRange(Body.position.x, 5.5f, 6.5f);
        Run("30*pad:Left Stick Left");
        Assert.InRange(Body.position.x, 0.5f, 1.5f);
        Assert.Equal(1f, Body.position.y, 2);
    }

    [Fact]
    public void Player_stops_at_a_wall_block()
    {
        // A brick at (1, 0) in row 0 and three grass blocks at y = -1 in row 1, with the spawn
        // over the third at (3, 0).
        Level("[2]|{0}|[1]|[1]|[1]|{1}");
        Scenes.Play();
        Run("10*", "60*A");
        // The brick's right face is at x = 1.5, so the body stops between 2 and 2.7 instead of
        // walking into it.
        Assert.InRange(Body.position.x, 2f, 2.7f);
    }

    [Fact]
    public void Controls_follow_gravity_and_goodControlls_picks_the_mapping()
    {
        Level(Floor);
        Scenes.Play();
        Run("10*", "UpArrow", "");
        Run("10*A");
        Assert.True(Body.position.x > 1.5f, "under up gravity, A moves right");
        // The mapping is switched on the running body; 20 A frames starting right of 1.5 must end
        // left of 1.
        Body.GetComponent<playerControlls>().goodControlls = false;
        Run("20*A");
        Assert.True(Body.position.x < 1f, "without goodControlls, A moves left");
    }

    [Fact]
    public void Arrow_key_moves_the_gravity_source_and_the_body_falls_toward_it()
    {
        Level(Floor);
        Scenes.Play();
        Run("10*", "UpArrow", "30*");
        // The gravity source is a child of the body, five units toward the side gravity pulls to,
        // which is up after UpArrow.
        Assert.Equal(new Vector3(0f, 5f, 0f), Find("player/body/gravity source").position - Body.position);
        Assert.True(Body.position.y > 2f);
    }

    [Fact]
    public void Jump_leaves_the_floor_and_landing_gives_the_jumps_back()
    {
        Level(Floor);
        Scenes.Play();
        // Ten frames after Space the body is more than a unit above its resting height of 1; 120
        // frames later it rests at 1 again.
        Run("10*", "Space", "10*");
        Assert.True(Body.position.y > 2f);
        Run("120*");
        Assert.Equal(1f, Body.position.y, 2);
        Run("Space", "10*");
        Assert.True(Body.position.y > 2f);
    }

    [Fact]
    public void Jumps_and_switches_share_two_per_landing()
    {
        Level(Floor);
        Scenes.Play();
        // Space on two frames with an idle frame between them: the upward speed after the second
        // is over 15.
        Run("10*", "Space", "", "Space", "");
        float twice = Body.GetComponent<Rigidbody>().velocity.y;
        Assert.True(twice > 15f, "the second jump adds to the first");
        Run("Space", "");
        Assert.True(Body.GetComponent<Rigidbody>().velocity.y < twice, "no third jump");
        // After landing, RightArrow and DownArrow spend both allowances, so the Space that follows
        // leaves the body resting at y = 1.
        Run("300*", "RightArrow", "DownArrow", "Space", "10*");
        Assert.Equal(1f, Body.position.y, 2);
    }

    [Fact]
    public void Hitting_a_ceiling_gives_no_jump_back()
    {
        // ceiling at y = 0, floor at y = -5, the player standing on it
        Level("[1]|[1]|[1]|{0}|{0}|{0}|{0}|{0}|[1]|[1]|[1]|{1}");
        Scenes.Play();
        // The first jump meets the ceiling, the second uses the landing's other allowance, and the
        // third finds none left, since touching the ceiling gave none back.
        Run("10*", "Space", "35*", "Space", "30*", "Space", "");
        Assert.True(Body.GetComponent<Rigidbody>().velocity.y < 0f, "the third jump gave nothing");
    }

    [Fact]
    public void Mesh_stretches_while_the_body_falls()
    {
        Scenes.Play();
        // With the default level, the body is still falling 30 frames after the start; the mesh
        // stretches in y and keeps x at 1.
        Run("30*");
        Vector3 scale = Find("player/body/mesh").localScale;
        Assert.True(scale.y > 1.2f);
        Assert.Equal(1f, scale.x, 3);
    }

    [Fact]
    public void Camera_follows_the_player_and_looks_at_it()
    {
        Level(Floor);
        Scenes.Play();
        Run("10*", "30*D", "60*");
        Transform camera = Find("player/camera");
        // 60 frames after the walk stops, the camera holds the offset (0, 5, -10) from the body.
        Assert.True((camera.position - (Body.position + new Vector3(0f, 5f, -10f))).magnitude < 0.1f);
        Assert.True(Vector3.Dot(camera.forward, (Body.position - camera.position).normalized) > 0.99f);
    }

    [Fact]
    public void Walking_through_the_teleport_wall_puts_the_body_at_its_destination()
    {
        Level(Floor);
        Scenes.Play();
        // At about five units per 30 frames, 48 frames of D would reach about x = 9; ending
        // between 2 and 3 at height 1 shows the body was moved.
        Run("10*", "48*D");
        Assert.InRange(Body.position.x, 2f, 3f);
        Assert.Equal(1f, Body.position.y, 1);
    }

    [Fact]
    public void Wall_facing_left_teleports_only_once_the_body_is_wholly_past_it()
    {
        // the player over the twelfth block, right of the wall
        Level(string.Concat(Enumerable.Repeat("[1]|", 12)) + "{1}");
        Scenes.Play();
        // Turning the wall 270 degrees about y makes it face left.
        Find("teleport wall").rotation = Quaternion.Euler(0f, 270f, 0f);
        Run("10*", "22*A");
        // 22 frames of A reach x 8 to 9 with no teleport yet; six more frames carry the body past
        // the wall, and it ends at x 1 to 2.5.
        Assert.InRange(Body.position.x, 8f, 9f);
        Run("6*A");
        Assert.InRange(Body.position.x, 1f, 2.5f);
    }

    [Fact]
    public void Block_without_textures_swaps_in_its_alt_model_once()
    {
        Scenes.Play();
        GameObject[] prefabs = Find("blocks").GetComponent<blocks>().block_holder;
        details grass = prefabs[1].GetComponent<details>();
        // The grass prefab is changed before the first frame builds the level, so both blocks are
        // made from the changed prefab.
        grass.textures = new Texture[0];
        grass.alt = new[] { prefabs[0] };
        Level("[1]|[1]");
        Run("5*");
        Transform row = Find("level/1");
        Assert.Equal(2, row.childCount);
        // The first block holds a single child, the stone clone, so the swap ran only once.
        Assert.Equal(new[] { "stone(Clone)" }, Names(row.GetChild(0)));
    }

    [Fact]
    public void Test_cube_lands_on_its_floor_moves_and_jumps()
    {
        Scenes.Play();
        Transform cube = Find("test cube");
        Run("60*");
        // The cube settles at (-20, -9, 0); 30 frames of D then move it about 2.5 units.
        Assert.Equal(new Vector3(-20f, -9f, 0f), cube.position);
        Run("30*D");
        Assert.InRange(cube.position.x, -17.6f, -17.4f);
        Run("Space", "10*");
        Assert.True(cube.position.y > -8.5f);
    }

    [Fact]
    public void Parallax_gathers_its_layers_at_start()
    {
        Scenes.Play();
        Run("");
        // The list holds the two layer objects, far layer first.
        Assert.Equal(new[] { "far layer", "near layer" },
            Find("parallax").GetComponent<ParallaxController>().backgrounds.Select(b => b.name).ToArray());
    }
}
