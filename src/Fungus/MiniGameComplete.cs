using UnityEngine;
using Fungus;

namespace Fungus
{
    /// <summary>
    /// The block will execute when the user complite MiniGame. 
    /// </summary>
    [EventHandlerInfo("GARNERO",
                      "Minigame Complete",
                      "The block will execute when the user complite MiniGame.")]
    [AddComponentMenu("")]
    public class MiniGameComplete : MiniGamePlayed
    {
    }
}
