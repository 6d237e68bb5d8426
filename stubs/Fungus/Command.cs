// Stand-in for the Fungus framework's Command class and its CommandInfo attribute: a step of a
// Block; OnEnter runs it and Continue lets the block move on to the next command.
using System;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Category, name and help text a command shows in the Fungus editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandInfoAttribute : Attribute
    {
        public CommandInfoAttribute(string category, string commandName, string helpText)
        {
        }
    }

    /// <summary>
    /// One step of a Block. The block waits on the command from OnEnter until Continue is called.
    /// </summary>
    public abstract class Command : MonoBehaviour
    {
        /// <summary>
        /// True from the start of OnEnter until Continue.
        /// </summary>
        public bool IsExecuting { get; set; }

        public virtual void OnEnter()
        {
        }

        /// <summary>
        /// Ends this command, so the running block goes on to the next one.
        /// </summary>
        public virtual void Continue()
        {
            IsExecuting = false;
        }

        public virtual string GetSummary()
        {
            return string.Empty;
        }

        public virtual Color GetButtonColor()
        {
            return Color.white;
        }

        /// <summary>
        /// Whether the command refers to the variable (the editor asks before deleting one).
        /// </summary>
        public virtual bool HasReference(Variable variable)
        {
            return false;
        }
    }
}
