// Stand-in for the Fungus framework's View: a camera position (its transform) with an orthographic
// size and the aspect ratios the view frame is drawn for in the editor.
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// A place for the camera; CameraManager moves the camera onto it.
    /// </summary>
    public class View : MonoBehaviour
    {
        [SerializeField] protected float viewSize = 0.5f;
        [SerializeField] protected Vector2 primaryAspectRatio = new Vector2(4, 3);
        [SerializeField] protected Vector2 secondaryAspectRatio = new Vector2(2, 1);

        /// <summary>
        /// Orthographic size the camera takes on this view.
        /// </summary>
        public virtual float ViewSize
        {
            get { return viewSize; }
            set { viewSize = value; }
        }

        /// <summary>
        /// Nothing to do at run time here: the editor redraws the view frame in it.
        /// </summary>
        protected virtual void Update()
        {
        }
    }
}
