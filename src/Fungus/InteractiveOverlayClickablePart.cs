/*
 * A Clickable2D whose own mouse-down and pointer-click handlers do nothing, so it reacts only when
 * InteractiveOverlay calls PointerClick. That call forwards the callback to DoPointerClick and
 * returns its result.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fungus
{
    public class InteractiveOverlayClickablePart : Clickable2D
    {
        protected override void DoPointerEnter()
        {
            if (!IngameMenuLayer.IsClickAllowed)
                return;
        }

        protected override void DoPointerExit()
        {
            if (!IngameMenuLayer.IsClickAllowed)
                return;
        }

        protected override void OnMouseDown()
        {
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
        }

        public bool PointerClick(Action trueEarlyCallback = null)
        {
            return DoPointerClick(trueEarlyCallback);
        }
    }
}
