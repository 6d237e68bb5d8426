using System;
using System.Linq;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// The block will execute when one of the specified callback senders calls back.
    /// </summary>
    [EventHandlerInfo("Sprite",
                      "Callback Received",
                      "The block will execute when the callback called.")]
    [AddComponentMenu("")]
    public class CallbackReceived : EventHandler
    {
        /// <summary>
        /// Senders this handler answers; the summary shows their count.
        /// </summary>
        public CallbackSender[] CallbackObjects;



        /// <summary>
        /// Tell the event handler that the specified callback sender has called back.
        /// </summary>
        public virtual void OnCallbackReceived(CallbackSender callbackObject)
        {
            // Runs the block only for a sender in the list; a null list matches nothing.
            if (CallbackObjects !=null && CallbackObjects.Contains(callbackObject))
            {
                ExecuteBlock();
            }
        }

        public override string GetSummary()
        {
            if (CallbackObjects != null)
            {
                return CallbackObjects.Length.ToString();
            }

            return "None";
        }
    }

}
