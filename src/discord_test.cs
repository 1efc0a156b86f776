using UnityEngine;
using System;
using Discord;

public class discord_test : MonoBehaviour
{
    public long applicationID;
    /// <summary>
    /// Session start in Unix milliseconds, shown by the presence timestamp as elapsed play time.
    /// </summary>
    private long time;
    [Space]
    public string largeImage = "game_logo";
    public string largeText = "your mum";
    public Discord.Discord discord;

    /// <summary>
    /// Defaults are only written when the keys are missing, so saved values persist between runs.
    /// </summary>
    void Start()
    {
        // setup player prefs
        if(!PlayerPrefs.HasKey("discord_details"))
        {
            PlayerPrefs.SetString("discord_details", "Im not having a fit anymore");
        }
        if(!PlayerPrefs.HasKey("discord_state"))
        {
            PlayerPrefs.SetString("discord_state", "lying");
        }
        
        // If creation throws here, discord stays null and every later call hits the catch blocks
        // below.
        discord = new Discord.Discord(applicationID, (ulong)CreateFlags.Default);
        // Set once, so the elapsed time shown keeps counting from launch across status updates.
        time = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        UpdateStatus();
    }

    void Update()
    {
        // Callbacks must be pumped every frame for UpdateActivity results to be delivered.
        try { discord.RunCallbacks(); } catch { log.message.log("issue with discord D:"); }
        // Pushes a fresh activity and writes a log entry every frame, even when nothing has
        // changed.
        UpdateStatus();
    }

    void UpdateStatus()
    {
        try
        {
            //() Setting up the Discord Activity Manager
            ActivityManager activityManager = discord.GetActivityManager();

            //() CHANGE THINGS IN THE ACTIVTY STATUS INIT STUFF TO CHANGE DISCORD RPC STUFF
            //() Change this data to change what appears in discord presence
            var activity = new Discord.Activity

            {
                //() Where you are in the game. Ec: In Lobby, Playing Solo, Playing in Team, etc.
                Details = PlayerPrefs.GetString("discord_details", "no details loaded"),

                //() Detailed info on what exactly the player is doing, or what group they are in. Eg: Playing with big nerds
                //() Visible on mouse hover
                State = PlayerPrefs.GetString("discord_state", "no state loaded"),
                Assets =
                {
                    LargeImage = largeImage,
                    LargeText = largeText,
                },
                Timestamps = 
                {
                    Start = time,
                }
            };

            //() Send the activity status
            log.message.log("New Discord Status:\nDetails: " + activity.Details + "\nState: " + activity.State);
            
            //() Send the activity status if we are to do so
            activityManager.UpdateActivity(activity, result =>
                {
                    // Runs later, from inside RunCallbacks, not at the point of this call.
                    if(result != Discord.Result.Ok)
                    {
                        log.message.log("discord Rpc failed");
                    }
                }
            );
        }
        catch { log.message.log("issue with discord D:"); }
    }
}
