/*
 * Slides a set of menu panels in and out. Button i forwards index i to TopMenuUI.MenuChanged. This
 * component listens on its own static MenuChanged, moves panel i to its own position and tweens
 * every other panel to HidePosition, then deactivates them. Start ends with OnMenuChanged(-1),
 * which hides all panels and the background.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
public class CustomButtonToggleUI : MonoBehaviour
{
    public GameObject ImgBackground;
    public Transform HidePosition;
    public Button[] ListButton;
    public GameObject[] ListUI;

    public float tweenDuration = 0.25f;
    public Ease easeType = Ease.Linear;

    /// <summary>
    /// Static event raised with a panel index; -1 closes every panel.
    /// </summary>
    public static Action<int> MenuChanged;

    void Start()
    {
        for (int i = 0; i < ListButton.Length; i++)
        {
            var btn = ListButton[i];
            // Copy of i, so each lambda keeps its own index instead of the loop's final value.
            int temp = i;
            btn.onClick.RemoveListener(() => OnButtonClicked(temp));
            btn.onClick.AddListener(() => OnButtonClicked(temp));
        }
        // Removing before adding keeps a repeated Start from subscribing OnMenuChanged twice to
        // the static event.
        RemoveListeners();
        AddListeners();

        OnMenuChanged(-1);
    }

    void OnDestroy()
    {
        RemoveListeners();
    }
    public void OnButtonClicked(int id)
    {
        if (TopMenuUI.MenuChanged != null)
        {
            TopMenuUI.MenuChanged(id);
        }
    }

    public void OnMenuChanged(int id)
    {
        ImgBackground.SetActive(id >= 0);
        for (int i = 0; i < ListUI.Length; i++)
        {
            int temp = i;
            // Killing running tweens first stops an earlier hide's OnComplete from deactivating a
            // panel that is now being shown.
            ListUI[i].transform.DOKill();
            if (i != id)
            {
                ListUI[temp].transform.DOMove(HidePosition.position, tweenDuration)
                    .SetEase(easeType)
                    .OnComplete(()=>ListUI[temp].SetActive(false));
            }
            else
            {
                ListUI[temp].transform.DOMove(transform.position, tweenDuration)
                    .SetEase(easeType)
                    .OnStart(()=>ListUI[temp].SetActive(true));
            }
        }
    }
    private void AddListeners()
    {
        MenuChanged += OnMenuChanged;
    }
    private void RemoveListeners()
    {
        MenuChanged -= OnMenuChanged;
    }
}
