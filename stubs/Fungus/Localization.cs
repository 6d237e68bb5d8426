// Stand-in for the Fungus framework's Localization: SetStandardText reads "#id" blocks and gives
// each block's text to the scene's ILocalizable with that string id.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fungus
{
    /// <summary>
    /// Sets the standard texts of the scene's localizable objects.
    /// </summary>
    public class Localization : MonoBehaviour
    {
        /// <summary>
        /// textData holds blocks: a line "#id", then the text lines up to the next "#" line.
        /// Inactive objects are included; ids nothing carries are skipped.
        /// </summary>
        public virtual void SetStandardText(string textData)
        {
            var localizables = new Dictionary<string, ILocalizable>();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (var l in root.GetComponentsInChildren<MonoBehaviour>(true).OfType<ILocalizable>())
                {
                    localizables[l.GetStringId()] = l;
                }
            }

            string id = null;
            var text = new List<string>();
            foreach (var line in textData.Split('\n').Select(l => l.TrimEnd('\r')).Concat(new[] { "#" }))
            {
                if (!line.StartsWith("#"))
                {
                    text.Add(line);
                    continue;
                }
                ILocalizable target;
                if (id != null && localizables.TryGetValue(id, out target))
                {
                    target.SetStandardText(string.Join("\n", text).Trim());
                }
                id = line.Substring(1).Trim();
                text.Clear();
            }
        }
    }
}
