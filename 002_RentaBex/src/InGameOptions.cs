/*
 * Fades an in-game options overlay in when it is enabled and out when it is closed. The options
 * screen is instantiated once in Awake and parented here, and its button events come back through
 * OptionsHandler. After a fade-out, the parent InGameUI is told that the options are closed and
 * this object is deactivated. Both a CanvasGroup on this object and an InGameUI on its parent are
 * required.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameOptions : MonoBehaviour
{
    public OptionsScreen optionsScreenPrefab;

    OptionsScreen optionsScreen;
    private CanvasGroup canvasGroup;
    const float fadeTime = 0.5f;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;

        parentUI = transform.parent.GetComponent<InGameUI>();

        if (!optionsScreen)
        {
            optionsScreen = Instantiate(optionsScreenPrefab);
            optionsScreen.OptionsHandler += OptionsHandler;
            RectTransform rt = optionsScreen.transform as RectTransform;
            rt.SetParent(transform, false);
        }
    }

    void OnEnable() {
        StartCoroutine(FadeCanvas(1));

        RectTransform rt = optionsScreen.transform as RectTransform;
        float aspectRatio = Screen.width * 1f / Screen.height;
        // Screens wider than 1.34 shift the options screen 76 units down.
        float bonus = aspectRatio > 1.34f ? -76 : 0;
        rt.anchoredPosition = new Vector2(0, bonus);
    }

    void OptionsHandler(OptionsScreen os, string buttonName)
    {
        if (buttonName == "Back")
        {
            Close();
            return;
        }
        if (buttonName == "Quit")
        {
            GameController.Quit();
        }
    }

    InGameUI parentUI;
    public void Close()
    {
        StartCoroutine(FadeCanvas(0));
    }

    IEnumerator FadeCanvas(float targetAlpha)
    {
        float elapsed = 0;
        while (elapsed <= fadeTime)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / fadeTime;
            // This lerps from the opposite alpha to the target, so a fade in runs from 0 to 1 and
            // a fade out from 1 to 0. The last step's t can pass 1, and Lerp clamps it to the
            // target.
            canvasGroup.alpha = Mathf.Lerp(1 - targetAlpha, targetAlpha, t);
            yield return null;
        }

        if(targetAlpha == 0)
        {
            parentUI.CloseOptions();
            gameObject.SetActive(false);
        }
    }
}
