using System.Collections.Generic;

namespace GalveLia
{
    /// <summary>
    /// The story variables by name; a variable never set reads as 0.
    /// </summary>
    public class VariablesManager : BaseManager<VariablesManager>
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>
        /// Every variable set since the last Clear, as the save slots keep them.
        /// </summary>
        public IEnumerable<KeyValuePair<string, float>> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Forgets every variable, as a new game or a loaded slot starts.
        /// </summary>
        public static void Clear()
        {
            Instance._values.Clear();
        }

        public float GetValue(string name)
        {
            float value;
            return _values.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetValue(string name, float value)
        {
            _values[name] = value;
        }
    }
}
