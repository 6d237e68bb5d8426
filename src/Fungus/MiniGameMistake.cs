/*
 * Minigame Mistake handler that inherits all of its minigame matching and block execution.
 */
using UnityEngine;

namespace Fungus
{
    [EventHandlerInfo("GARNERO",
                      "Minigame Mistake",
                      "The block will execute when the user complite MiniGame.")]
    public class MiniGameMistake : MiniGamePlayed
    {
    }
}
