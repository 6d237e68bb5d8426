/*
 * Base handler for minigame events: it runs its block only when notified about its assigned
 * minigame, and its summary shows that minigame's name.
 */
using UnityEngine;

namespace Fungus
{
    public class MiniGamePlayed : EventHandler
    {
        public MiniGameBase CurrentMinigame;

        public virtual void OnMinigamePlayed(MiniGameBase miniGame)
        {
            if (miniGame == CurrentMinigame)
            {
                ExecuteBlock();
            }
        }

        public override string GetSummary()
        {
            if (CurrentMinigame != null)
            {
                return CurrentMinigame.name;
            }
            return "None";
        }
    }
}
