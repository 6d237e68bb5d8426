/*
 * Reuses one panel for two pop-ups, an item and an achievement, each with its own title and
 * description block plus the icon. Each Show call first hides all four blocks, so only the chosen
 * pair is visible. The continue action passed in runs when the panel is closed through OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IconDialoguePanel : MonoBehaviour {

    public GameObject TitleAchievment;
    public GameObject TitleItem;
    public GameObject DescriptionBig;
    public GameObject DescriptionSmall;
    public Text DescriptionTextBig;
    public Text DescriptionTextSmall;
    public Image Icon;

    private Action _closed;

    public void ShowItem(Sprite icon, string description, Action continueAction) {
        Close();
        TitleItem.SetActive(true);
        DescriptionBig.SetActive(true);
        DescriptionTextBig.text = description;
        ShowDialog(icon, continueAction);
    }

    public void ShowAchievment(Sprite icon, string description, Action continueAction) {
        Close();
        TitleAchievment.SetActive(true);
        DescriptionSmall.SetActive(true);
        DescriptionTextSmall.text = description;
        ShowDialog(icon, continueAction);
    }

    private void ShowDialog(Sprite icon, Action continueAction) {
        gameObject.SetActive(true);
        Icon.sprite = icon;
        _closed = continueAction;
    }

    /// <summary>
    /// Hides only the title and description objects; the panel itself stays active until OnClose.
    /// </summary>
    private void Close() {
        TitleAchievment.SetActive(false);
        TitleItem.SetActive(false);
        DescriptionBig.SetActive(false);
        DescriptionSmall.SetActive(false);
    }

    public void OnClose() {
        Close();
        gameObject.SetActive(false);
        // The action is kept after it runs and is replaced only by the next Show call.
        if (_closed != null) _closed();
    }

    /// <summary>
    /// Returns true when an open panel was closed here, and false when it was already hidden.
    /// </summary>
    public bool Hide() {
        if (gameObject.activeInHierarchy) {
            OnClose();
            return true;
        }
        return false;
    }
}
