/// <summary>
/// A game-over screen that disallows Fungus clicks and submits while it is active in the hierarchy.
/// Restart pops the layer and then, if restart events were given through Initialize, invokes their
/// event and broadcasts their Fungus message. Exit pushes the exit confirmation with its overlay
/// on. OnExit quits, and StopExit pops that confirmation.
/// </summary>
public class GameOverLayerBase : LayerBase, IFungusInputAllower
{
  protected ButtonEvents _restartEvents;

  public override HidingType  Hiding { get { return HidingType.Default; } }
  public override VisibilityType Visibility { get { return VisibilityType.Default; } }

  public bool IsClickAllowed { get { return !gameObject.activeInHierarchy; } }

  public bool IsSubmitAllowed { get { return !gameObject.activeInHierarchy; } }

  public void Initialize(ButtonEvents restartEvents)
  {
    _restartEvents = restartEvents;
  }

  public void RestartButtonClick()
  {
    LayersManager.Pop(this);
    if (_restartEvents == null) return;
    _restartEvents.Event.Invoke();
    Fungus.Flowchart.BroadcastFungusMessage(_restartEvents.FungusMessage);
  }

  public void ExitButtonClick()
  {
    LayersManager.Push<ExitConfirmLayer>().Instantiate(true);
  }

  public void OnExit()
  {
    UnityEngine.Application.Quit();
  }

  public void StopExit()
  {
    LayersManager.Pop<ExitConfirmLayer>();
  }
}
