/*
 * A game-over layer that also keeps the restart events and, when both the label and the text
 * exist, shows a custom description.
 */
using UnityEngine.UI;

public class AlternativeEndingLayer : GameOverLayerBase
{
  public string Text;
  public Text Description;

  public void Initialize(ButtonEvents restartEvents, string text)
  {
    Initialize(restartEvents);

    Text = text;
    if (Description != null && !string.IsNullOrEmpty(Text))
    {
      Description.text = Text;
    }
  }
}
