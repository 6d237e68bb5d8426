/*
 * A plain holder for the yes and no buttons of an exit prompt.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitPanel
{
  public Button YesButton;
  public Button NoButton;
}
