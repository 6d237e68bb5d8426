// Stand-in for the Fungus framework's Variable and BooleanData: a flowchart variable, and a bool
// a command holds as a plain value.
using System;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// A flowchart variable (commands are asked whether they refer to one).
    /// </summary>
    public abstract class Variable : MonoBehaviour
    {
    }

    /// <summary>
    /// A bool command field.
    /// </summary>
    [Serializable]
    public struct BooleanData
    {
        [SerializeField] public bool booleanVal;

        public bool Value
        {
            get { return booleanVal; }
            set { booleanVal = value; }
        }

        /// <summary>
        /// The value as the command summary shows it.
        /// </summary>
        public string GetDescription()
        {
            return booleanVal.ToString();
        }
    }
}
