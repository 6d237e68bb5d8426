/// <summary>
/// A game-over layer that adds nothing beyond the base class.
/// </summary>
public class GameOverLayer: GameOverLayerBase
{
  
}
