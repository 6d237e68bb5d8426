/*
 * Minigame Fail handler; it inherits all of its behaviour, matching the assigned minigame and then
 * running the block.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [AddComponentMenu("")]
    [EventHandlerInfo("GARNERO",
                      "Minigame Fail",
                      "The block will execute when the user complite MiniGame.")]
    public class MiniGameFail : MiniGamePlayed
    {
    }
}
