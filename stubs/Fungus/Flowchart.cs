// Stand-in for the Fungus framework's Flowchart and its MessageReceived handler: a Fungus message
// starts every block in the scene whose handler waits for that message.
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// The object holding a story's blocks and handlers.
    /// </summary>
    public class Flowchart : MonoBehaviour
    {
        /// <summary>
        /// Starts the blocks of every MessageReceived handler in the scene that waits for the
        /// message.
        /// </summary>
        public static void BroadcastFungusMessage(string messageName)
        {
            foreach (var handler in FindObjectsOfType<MessageReceived>())
            {
                handler.OnSendFungusMessage(messageName);
            }
        }
    }

    /// <summary>
    /// Runs its block when a Fungus message of its name is broadcast.
    /// </summary>
    public class MessageReceived : EventHandler
    {
        public string Message = string.Empty;

        public virtual void OnSendFungusMessage(string message)
        {
            if (Message == message)
            {
                ExecuteBlock();
            }
        }
    }
}
