/*
 * Blocks Fungus clicks while the pointer is over this UI element, and registers itself with the
 * in-game menu on Awake. Entering sets the block and exiting clears it. Releasing also clears it
 * unless StaticButton is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FungusUIClickLocker : MonoBehaviour, IFungusInputAllower, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{
  bool _isClickAllowed = true;
  public bool StaticButton;

  public bool IsClickAllowed
  {
    get
    {
      // An inactive object never blocks clicks, whatever the flag holds.
      return _isClickAllowed || !gameObject.activeInHierarchy;
    }
    private set
    {
      _isClickAllowed = value;
    }
  }

  public bool IsSubmitAllowed
  {
    get
    {
      return true;
    }
  }

  void Awake()
  {
    IngameMenuLayer.AddAllowObject(this);
  }

  public void OnPointerEnter(PointerEventData eventData)
  {
    IsClickAllowed = false;
  }

  public void OnPointerUp(PointerEventData eventData)
  {
    if (!StaticButton)
    {
      IsClickAllowed = true;
    }
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    IsClickAllowed = true;
  }
}
