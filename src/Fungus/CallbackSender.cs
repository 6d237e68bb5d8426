using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Calls back to the flowcharts, e.g. from an animation event or a UI event.
    /// </summary>
    public class CallbackSender : MonoBehaviour
    {
        /// <summary>
        /// Tells every CallbackReceived handler in the scene that this sender called back.
        /// </summary>
        public void Callback()
        {
            foreach (var handler in FindObjectsOfType<CallbackReceived>())
            {
                handler.OnCallbackReceived(this);
            }
        }
    }
}
