/*
 * Shows one achievement as a list entry: its localized name, its icon tinted and given a material
 * by whether it was received, and a lock image while it is not. A click raises Clicked with the
 * stored achievement.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AchievementSlot : MonoBehaviour
{

    public Text Title;
    public Image IconImage;
    public Image LockImage;
    public Achievement Achievement;

    public Material LockMaterial;
    public Material UnlockMaterial;

    public Color LockColor = Color.gray;
    public Color UnlockColor = Color.white;

    public event Action<Achievement> Clicked;

    public void Set(Achievement ach, bool received)
    {

        // Kept so that OnClick can report which achievement this slot shows; Set must run before a
        // click.
        Achievement = ach;

        Title.text = OwlLocalization.GetLocalizedText(ach.ID + ".name");
        IconImage.sprite = ach.Icon;

        IconImage.color = received ? UnlockColor : LockColor;
        IconImage.material = received ? UnlockMaterial : LockMaterial;
        LockImage.gameObject.SetActive(!received);
    }

    public void OnClick()
    {
        if (Clicked != null)
            Clicked(Achievement);
    }
}
