// Stand-in for the Discord game SDK and the Discord client, which does not run here: the activity
// manager takes each activity and answers Result.Ok at the next RunCallbacks. Own code, written
// from discord_test.cs.
using System;
using System.Collections.Generic;

namespace Discord
{
    public enum Result { Ok }

    public enum CreateFlags { Default }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
    }

    public struct ActivityTimestamps
    {
        public long Start;
    }

    public struct Activity
    {
        public string Details;
        public string State;
        public ActivityAssets Assets;
        public ActivityTimestamps Timestamps;
    }

    public class ActivityManager
    {
        internal readonly List<Action> pending = new List<Action>();

        public void UpdateActivity(Activity activity, Action<Result> callback)
        {
            pending.Add(() => callback(Result.Ok));
        }
    }

    public class Discord
    {
        readonly ActivityManager activityManager = new ActivityManager();

        public Discord(long clientId, ulong flags) { }

        public ActivityManager GetActivityManager() => activityManager;

        // delivers the answers to the calls made since the last time
        public void RunCallbacks()
        {
            List<Action> due = new List<Action>(activityManager.pending);
            activityManager.pending.Clear();
            due.ForEach(answer => answer());
        }
    }
}
