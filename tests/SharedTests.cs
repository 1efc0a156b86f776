/*
 * Tests that each start a scene through Scenes.Play or Scenes.Editor, feed it input with Run (one
 * string per frame), and then check what the game wrote: config files in the test's data folder,
 * PlayerPrefs, the overlay text and log.json. SceneTest gives each test a fresh engine and its own
 * temporary folder. OnlyJumpsWith resets the engine again partway through a test but keeps that
 * folder, so config files written or edited earlier are read on the second start.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class SharedTests : SceneTest
{
    /// <summary>
    /// Reads a file the game wrote into this test's own data folder.
    /// </summary>
    string Saved(string file) => File.ReadAllText(Path.Combine(data, file));

    /// <summary>
    /// Looked up again on each access, so after OnlyJumpsWith resets the engine it finds the new
    /// scene's body.
    /// </summary>
    static Transform Body => Find("player/body");

    // a new start on a short floor, where the old binding no longer jumps and the new one does
    static void OnlyJumpsWith(string binding, string old)
    {
        // Clears scene state but not the data folder, so the edited config file is what this start
        // loads.
        Engine.Reset();
        Level("[1]|{1}|[1]");
        Scenes.Play();
        Run("10*", old, "10*");
        // Checked to two decimal places: the body must not have left height 1 while the old
        // binding was pressed.
        Assert.Equal(1f, Body.position.y, 2);
        Run(binding, "10*");
        Assert.True(Body.position.y > 2f);
    }

    [Fact]
    public void Keyboard_bindings_are_written_at_first_start_and_a_changed_key_takes_effect()
    {
        Scenes.Play();
        Run("");
        JObject keys = JObject.Parse(Saved("keyboard.config.json"));
        // The binding is saved as the integer value of the KeyCode; the test then writes the key
        // name "F" in its place.
        Assert.Equal((int)KeyCode.Space, (int)keys["jump"]);
        // No pad has appeared yet, so only the keyboard file exists.
        Assert.False(File.Exists(Path.Combine(data, "controller.config.json")));

        keys["jump"] = "F";
        File.WriteAllText(Path.Combine(data, "keyboard.config.json"), keys.ToString());
        OnlyJumpsWith("F", "Space");
    }

    [Fact]
    public void Gamepad_bindings_are_written_when_a_pad_appears_renamed_for_steam_and_read_back()
    {
        Scenes.Play();
        Run("");
        InputSystem.devices.Add(new Gamepad("Steam Virtual Gamepad"));
        // The controller file is checked only after one more frame has run with the pad attached.
        Run("");
        JObject pad = JObject.Parse(Saved("controller.config.json"));
        Assert.Equal("Button South", (string)pad["GP_jump"]["displayName"]);
        Assert.Equal("Button East", (string)pad["GP_DeSelectBlock"]["displayName"]);
        Assert.Equal("Left Stick Left", (string)pad["GP_left"]["displayName"]);

        OnlyJumpsWith("pad:Button South", "pad:A");
    }

    [Fact]
    public void Pad_presses_and_releases_set_binding_states_and_prefs()
    {
        Scenes.Editor();
        Run("pad:X");
        playerControlls controls = Find("player/controls").GetComponent<playerControlls>();
        Assert.True(controls.GP_Skip.IsPressed);
        Run("pad:X,pad:Start", "pad:Start", "");
        // Once X is released, Start is both the newest pushed and the newest released button.
        Assert.False(controls.GP_Skip.IsPressed);
        Assert.Equal("Start", PlayerPrefs.GetString("newest_pushed_button"));
        Assert.Equal("Start", PlayerPrefs.GetString("newest_released_button"));

        Input.held.Add(KeyCode.C);
        // Called directly, without running a frame, so only the held C key counts: it sets both
        // select and next, but not jump.
        controls.get_key_state();
        Assert.True(controls.selectBlock_down && controls.Next_down);
        Assert.False(controls.jump_down);
    }

    [Fact]
    public void Overlay_shows_devices_prefs_and_data_path()
    {
        Scenes.Play();
        Run("pad:A", "", "");
        string text = Find("debug overlay").GetComponent<TMPro.TMP_Text>().text;
        // Only a prefix is compared, because the overlay lines come in a fixed order.
        Assert.StartsWith("current gamepads: KeyboardGamepad\nnewest_pushed_button: A\nnewest_released_button: A\ncurrent_fps: 60\nmax_fps: 60\n", text);
        Assert.Contains("\ndiscord_state: lying\n", text);
        Assert.EndsWith("\ndata_path: " + data, text);
    }

    [Fact]
    public void Frame_limiter_writes_60_when_unset_and_fps_follows_it()
    {
        Scenes.Editor();
        Run("");
        Assert.Equal("60", PlayerPrefs.GetString("max_fps"));
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal("60", PlayerPrefs.GetString("current_fps"));
    }

    [Fact]
    public void Frame_limiter_keeps_a_saved_limit()
    {
        PlayerPrefs.SetString("max_fps", "30");
        Scenes.Editor();
        Run("");
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal("30", PlayerPrefs.GetString("current_fps"));
    }

    [Fact]
    public void Discord_presence_keeps_saved_text_fills_defaults_and_is_sent_and_logged_each_frame()
    {
        PlayerPrefs.SetString("discord_details", "In the editor");
        Scenes.Editor();
        Run("", "");
        Assert.Equal("lying", PlayerPrefs.GetString("discord_state"));
        // once at Start, then once a frame
        Assert.Equal(3, JArray.Parse(Log).Count(e => (string)e["Value"] == "New Discord Status:\nDetails: In the editor\nState: lying"));
        Assert.DoesNotContain("failed", Log);
    }

    [Fact]
    public void Log_keeps_the_newest_100_entries()
    {
        // Writing 105 entries pushes out the five oldest, so the first one kept is entry 5.
        for (int i = 0; i < 105; i++)
        {
            log.message.log("entry " + i);
        }
        JArray entries = JArray.Parse(Log);
        Assert.Equal(100, entries.Count);
        Assert.Equal("entry 5", (string)entries[0]["Value"]);
        Assert.Equal("entry 104", (string)entries[99]["Value"]);
        // The pref holds the newest entry after a prefix that ends in ": ".
        Assert.EndsWith(": entry 104", PlayerPrefs.GetString("message"));
    }

    /// <summary>
    /// The compiler fills in this source file's path, so src is found next to the tests folder
    /// whatever the working directory is.
    /// </summary>
    static string Here([CallerFilePath] string path = "") => path;

    // the engine attaches a script only from a file named like its class
    [Fact]
    public void Every_script_sits_in_a_file_named_like_its_class()
    {
        string[] files = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(Here()), "..", "src")).Select(Path.GetFileName).ToArray();
        string[] scripts = typeof(playerMovement).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(MonoBehaviour))).Select(t => t.Name + ".cs").ToArray();
        // Intersect yields distinct names, so this passes only if every script has a matching file
        // and no two scripts share a class name.
        Assert.Equal(scripts.Length, scripts.Intersect(files).Count());
    }
}
