// Stand-in for Google Play Games for Unity (GooglePlayGames.PlayGamesPlatform): no Google Play Games
// here, nobody is signed in, so achievement updates answer false.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform _instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance
        {
            get { return _instance; }
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // The game's files only import this namespace; a type is needed for `using` to find it.
    internal static class EspacioDeNombres { }
}
