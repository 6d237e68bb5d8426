/*
 * A confirmation dialog for quitting. Yes quits the application, and No pops this layer and
 * unchecks the exit toggle of the in-game menu. Instantiate only sets whether the overlay is
 * shown.
 */
using UnityEngine;

public class ExitConfirmLayer : LayerBase
{
  public GameObject Overlay;

  public override HidingType  Hiding { get { return HidingType.Default; } }
  public override VisibilityType Visibility { get { return VisibilityType.NeverHiding; } }
  public override BordersType NeedBorders { get { return BordersType.NoMatter; } }

  public void Instantiate(bool overlay)
  {
    Overlay.SetActive(overlay);
  }

  public void YesButtonClick()
  {
    Application.Quit();
  }

  public void NoButtonClick()
  {
    LayersManager.Pop(this);
    LayersManager.GetLayer<IngameMenuLayer>().ExitToggle.isOn = false;
  }
}
