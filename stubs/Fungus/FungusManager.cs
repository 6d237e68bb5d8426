// Stand-in for the Fungus framework's FungusManager: the one object, kept across scenes, that
// holds Fungus's shared managers (here the CameraManager).
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Singleton made on first use; the CameraManager sits on the same object.
    /// </summary>
    public class FungusManager : MonoBehaviour
    {
        private static FungusManager _instance;

        public CameraManager CameraManager { get; private set; }

        public static FungusManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("FungusManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<FungusManager>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            CameraManager = gameObject.AddComponent<CameraManager>();
        }
    }
}
