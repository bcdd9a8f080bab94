/*
 * One card revealed from an opened cube: a title, a value and an icon, framed in the colour of its
 * rarity, with a "converted" note when a duplicate chip was turned into scrap. An epic card
 * (rarity 3) stays face down (isEpic) until the player taps it; revealing it raises
 * EpicCardOpened, and OpenCubeUI goes on once no epic card is left face down.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CubeItemUI : MonoBehaviour
{
    public static event Action EpicCardOpened;

    public Text TextTitle;
    public Text TextValue;
    public Image ImageIcon;
    public Image ImageFrame;
    /// <summary>Frame colour by rarity (indexes 1-3, as ChipRarity).</summary>
    public Color[] RarityColors;
    /// <summary>Cover of a face-down epic card.</summary>
    public GameObject EpicCover;
    public GameObject ConvertedObj;
    public Text TextConverted;

    [HideInInspector]
    public bool isEpic;

    public void InitState()
    {
        isEpic = false;
        EpicCover.SetActive(false);
        ConvertedObj.SetActive(false);
        TextTitle.text = string.Empty;
        TextValue.text = string.Empty;
        TextConverted.text = string.Empty;
    }

    public void SetInfo(string title, string value, Sprite icon)
    {
        TextTitle.text = title;
        TextValue.text = value;
        ImageIcon.sprite = icon;
    }

    public void SetRarityColor(int rarity)
    {
        if (rarity >= 0 && rarity < RarityColors.Length)
        {
            ImageFrame.color = RarityColors[rarity];
        }
        isEpic = rarity == ChipRarity.Epic;
        EpicCover.SetActive(isEpic);
    }

    /// <summary>The chip was a duplicate and came as this much scrap.</summary>
    public void SetConverted(int scrap)
    {
        ConvertedObj.SetActive(true);
        TextConverted.text = "+" + scrap;
    }

    /// <summary>Tap on the card: a face-down epic card turns over.</summary>
    public void OnCardClicked()
    {
        if (!isEpic)
        {
            return;
        }
        isEpic = false;
        EpicCover.SetActive(false);
        if (EpicCardOpened != null)
        {
            EpicCardOpened();
        }
    }
}
