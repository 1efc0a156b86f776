// The example host's scenes: builds the play and editor scenes in code, as the engine's scene files
// would hold them. Tests build their scenes through this same code.
using TMPro;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Each layer is used once as a GameObject.layer and once shifted into a mask: 1 &lt;&lt;
    /// BlockLayer is 64 and 1 &lt;&lt; GroundLayer is 128, so each mask matches exactly one of the
    /// two layers.
    /// </summary>
    public const int BlockLayer = 6;
    public const int GroundLayer = 7;

    /// <summary>
    /// The offset is set after SetParent and is local, so with the default zero the child sits on
    /// its parent's origin.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 position = default)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = position;
        return child;
    }

    /// <summary>
    /// The block goes on BlockLayer, the only layer in the player body's collision mask, and its
    /// Renderer sits on a "model" child rather than on the block itself.
    /// </summary>
    static GameObject Block(GameObject prefabs, int id, string name, string[] descriptions, string[] textures)
    {
        GameObject block = Child(prefabs, name);
        block.layer = BlockLayer;
        block.AddComponent<BoxCollider>();
        details deets = block.AddComponent<details>();
        deets.name = name;
        deets.id = id;
        deets.descriptions = descriptions;
        // Each texture name becomes one Texture, so textures keeps the length it is given; every
        // call below passes as many textures as descriptions, two of each for grass.
        deets.textures = System.Array.ConvertAll(textures, t => new Texture(t));
        deets.alt = new GameObject[0];
        Child(block, "model").AddComponent<Renderer>();
        return block;
    }

    // both scenes: the debug overlay, fps counter and limiter, discord presence, and the block prefabs
    static GameObject Common(out GameObject prefabs)
    {
        // debug_text is the TMP_Text on the overlay itself, so its text is what Host.Screen prints
        // on the lines under the overlay's entry.
        var overlay = new GameObject("debug overlay");
        overlay.AddComponent<display>().debug_text = overlay.AddComponent<TMP_Text>();
        overlay.AddComponent<fps_cont>();
        overlay.AddComponent<frameLimiter>();
        overlay.AddComponent<discord_test>();

        // prefabs sit under an inactive root, so they neither run nor are found
        prefabs = new GameObject("prefabs");
        // Host.Screen also stops at inactive objects, so neither the prefab root nor anything
        // under it shows in the printed scene.
        prefabs.SetActive(false);
        var spawner = new GameObject("blocks");
        // The array is in id order, so each prefab's index in block_holder equals its details id:
        // 0 stone, 1 grass, 2 brick.
        spawner.AddComponent<blocks>().block_holder = new[]
        {
            Block(prefabs, 0, "stone", new[] { "Plain stone." }, new[] { "stone" }),
            Block(prefabs, 1, "grass", new[] { "Grass on dirt.", "Grass that marks the player's spawn." }, new[] { "grass", "grass_spawn" }),
            Block(prefabs, 2, "brick", new[] { "A brick wall." }, new[] { "brick" }),
        };
        return spawner;
    }

    public static void Play()
    {
        GameObject spawner = Common(out GameObject prefabs);

        // the player prefab: child 0 the body, child 1 its details, and its camera
        GameObject player = Child(prefabs, "player");
        GameObject body = Child(player, "body");
        body.AddComponent<Rigidbody>().useGravity = false;
        body.AddComponent<BoxCollider>();
        body.AddComponent<playerControlls>();
        GameObject mesh = Child(body, "mesh");
        // The source sits 5 units below the body's origin, and the one Transform goes to both
        // playerMovement and playerGravity, so both read the same point.
        Transform source = Child(body, "gravity source", new Vector3(0f, -5f, 0f)).transform;
        playerMovement movement = body.AddComponent<playerMovement>();
        movement.gravitySource = source;
        movement.mesh = mesh;
        // Only BlockLayer, 64, is in this mask, so the test floor on GroundLayer is left out of
        // it.
        movement.collisionLayers = 1 << BlockLayer;
        body.AddComponent<playerGravity>().gravitySource = source;
        body.AddComponent<squish>().mesh = mesh;
        Child(player, "details").AddComponent<details>().name = "player";
        // The camera hangs off the player root at (0, 5, -10), not off the body, and is given the
        // body's transform to follow.
        Child(player, "camera", new Vector3(0f, 5f, -10f)).AddComponent<camera_follow>().player = body.transform;

        build_blocks builder = new GameObject("level builder").AddComponent<build_blocks>();
        builder.block_holder = spawner;
        builder.player = player;

        // a wall facing +x that sends whoever passes it back near the start of the level
        var wall = new GameObject("teleport wall");
        wall.transform.position = new Vector3(8f, 0f, 0f);
        // Turning 90 degrees about y takes forward (0, 0, 1) to (1, 0, 0), so the wall faces +x;
        // the y scale of 4 makes it four units tall.
        wall.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        wall.transform.localScale = new Vector3(1f, 4f, 1f);
        wall.AddComponent<BoxCollider>().isTrigger = true;
        wall.AddComponent<tp_fix>().teleportDestination = new Vector3(2f, 1f, 0f);

        // the test cube on a floor of its own, away from the level
        var floor = new GameObject("test floor");
        floor.layer = GroundLayer;
        floor.transform.position = new Vector3(-20f, -10f, 0f);
        floor.transform.localScale = new Vector3(5f, 1f, 1f);
        floor.AddComponent<BoxCollider>();
        var cube = new GameObject("test cube");
        cube.transform.position = new Vector3(-20f, -7f, 0f);
        cube.AddComponent<Rigidbody>();
        cube.AddComponent<BoxCollider>();
        testMovement mover = cube.AddComponent<testMovement>();
        // The ground check is half a unit under the cube's centre, and the mask of 128 matches
        // only the floor's GroundLayer, not the blocks.
        mover.groudCheck = Child(cube, "ground check", new Vector3(0f, -0.5f, 0f)).transform;
        mover.groundLayer = 1 << GroundLayer;

        var parallax = new GameObject("parallax");
        parallax.transform.position = new Vector3(0f, 0f, 10f);
        parallax.AddComponent<ParallaxController>();
        // The far layer's local z of 10 puts it at world z 20, ten units further along z than the
        // near layer at the root's z 10.
        Child(parallax, "far layer", new Vector3(0f, 0f, 10f));
        Child(parallax, "near layer");
    }

    public static void Editor()
    {
        GameObject spawner = Common(out GameObject prefabs);

        GameObject editBlock = Child(prefabs, "edit_block");
        editBlock.AddComponent<edit_block_deets>();
        editBlock.AddComponent<edit_block_display>().block_spawner = spawner;
        Child(editBlock, "outline").AddComponent<SpriteRenderer>();

        new GameObject("level builder").AddComponent<build_level_editor>().edit_block = editBlock;

        // Unlike the player in Play, this one is a live scene object, not a prefab, and carries
        // only playerControlls on a child.
        var player = new GameObject("player");
        Child(player, "controls").AddComponent<playerControlls>();

        var controllerObject = new GameObject("editor_controller");
        editor_controller controller = controllerObject.AddComponent<editor_controller>();
        controller.player = player;
        controller.edit_block = editBlock;
        controller.blockSpawner = spawner;
        GameObject ui = Child(controllerObject, "ui");
        ui.AddComponent<details_display>().text = ui.AddComponent<TMP_Text>();

        new GameObject("Camera").AddComponent<editer_camera>();
    }
}
