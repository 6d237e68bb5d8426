/*
 * Fungus event handler with no condition: calling Invoke runs its block straight away.
 */
using UnityEngine;

namespace Fungus
{
    [AddComponentMenu("")]
    [EventHandlerInfo("",
        "Scene Loaded",
        "The block will execute when the LoadingLayer invoke it.")]
    public class SceneLoaded : EventHandler
    {
        public virtual void Invoke()
        {
            ExecuteBlock();
        }
    }
}
