/*
 * Shows a message object for five seconds and then hides it. Calling Activate while it is already
 * shown stops the running timer and starts a fresh five-second one, so the earlier timer cannot
 * hide the message early.
 */
using _Core._Scripts.Utility;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClientMessage : MonoBehaviour
{
    [SerializeField] private Text targetText;
    [SerializeField] private CanvasGroup canvasGroup;
    private float DEFAULT_TIMER = 5;

    private Coroutine timerRoutine;

    public void SetText(string value)
    {
        targetText.text = value;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
            timerRoutine = null;
        }
        timerRoutine = StartCoroutine(CountTimeRoutine(DEFAULT_TIMER));
    }

    private IEnumerator CountTimeRoutine(float time)
    {
        yield return WaitForSecondsCustom.Get(time);
        // The handle is cleared before hiding, so a later Activate does not try to stop a finished
        // coroutine.
        timerRoutine = null;
        gameObject.SetActive(false);
    }
}
