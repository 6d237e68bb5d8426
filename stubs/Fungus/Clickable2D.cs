// Stand-in for the Fungus framework's Clickable2D and its ObjectClicked handler: a clickable
// object whose click (when enabled and not blocked by the in-game menu) runs the blocks watching it.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fungus
{
    /// <summary>
    /// Clicked through Unity's mouse message or, with useEventSystem, through the event system.
    /// </summary>
    public class Clickable2D : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] protected bool clickEnabled = true;
        [SerializeField] protected bool useEventSystem;
        [SerializeField] protected Texture2D hoverCursor;

        public bool ClickEnabled
        {
            get { return clickEnabled; }
            set { clickEnabled = value; }
        }

        protected virtual void OnMouseDown()
        {
            if (!useEventSystem)
            {
                DoPointerClick();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (useEventSystem)
            {
                DoPointerClick();
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            DoPointerEnter();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            DoPointerExit();
        }

        /// <summary>
        /// Takes the click when enabled and the in-game menu allows story clicks: calls
        /// trueEarlyCallback first, then runs the ObjectClicked handlers. Returns whether it was taken.
        /// </summary>
        protected virtual bool DoPointerClick(Action trueEarlyCallback = null)
        {
            if (!clickEnabled || !IngameMenuLayer.IsClickAllowed)
            {
                return false;
            }
            if (trueEarlyCallback != null)
            {
                trueEarlyCallback();
            }
            foreach (var handler in FindObjectsOfType<ObjectClicked>())
            {
                handler.OnObjectClicked(this);
            }
            return true;
        }

        protected virtual void DoPointerEnter()
        {
            if (clickEnabled && hoverCursor != null)
            {
                Cursor.SetCursor(hoverCursor, Vector2.zero, CursorMode.Auto);
            }
        }

        protected virtual void DoPointerExit()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    /// <summary>
    /// Runs its block when its clickable object is clicked.
    /// </summary>
    public class ObjectClicked : EventHandler
    {
        public Clickable2D ClickableObject;

        public virtual void OnObjectClicked(Clickable2D clickableObject)
        {
            if (clickableObject == ClickableObject)
            {
                ExecuteBlock();
            }
        }
    }
}
