// Stand-in for the Fungus framework's EventHandler class and its EventHandlerInfo attribute: an
// event source that starts its parent Block.
using System;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Category, name and help text a handler shows in the Fungus editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EventHandlerInfoAttribute : Attribute
    {
        public EventHandlerInfoAttribute(string category, string eventHandlerName, string helpText)
        {
        }
    }

    /// <summary>
    /// Base of the handlers: when its event happens, a subclass calls ExecuteBlock.
    /// </summary>
    public abstract class EventHandler : MonoBehaviour
    {
        /// <summary>
        /// The block this handler starts.
        /// </summary>
        public Block ParentBlock;

        /// <summary>
        /// Starts the parent block; false when there is none or it is already running.
        /// </summary>
        public virtual bool ExecuteBlock()
        {
            if (ParentBlock == null)
            {
                return false;
            }
            return ParentBlock.Execute();
        }

        public virtual string GetSummary()
        {
            return string.Empty;
        }
    }
}
