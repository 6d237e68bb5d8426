// Stand-in for the Fungus framework's Block class: runs its commands in turn, each one until it
// calls Continue.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// A sequence of commands, started by its event handler.
    /// </summary>
    public class Block : MonoBehaviour
    {
        public List<Command> CommandList = new List<Command>();

        public ExecutionState State { get; private set; }

        /// <summary>
        /// Runs the commands from the first; false (and nothing done) while it is still running.
        /// </summary>
        public virtual bool Execute()
        {
            if (State == ExecutionState.Executing)
            {
                return false;
            }
            State = ExecutionState.Executing;
            StartCoroutine(ExecuteCommands());
            return true;
        }

        private IEnumerator ExecuteCommands()
        {
            foreach (var command in CommandList.ToArray())
            {
                command.IsExecuting = true;
                command.OnEnter();
                // A command that never calls Continue holds the block here.
                while (command.IsExecuting)
                {
                    yield return null;
                }
            }
            State = ExecutionState.Idle;
        }
    }
}
