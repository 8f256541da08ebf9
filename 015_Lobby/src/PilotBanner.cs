/*
 * Shows a banner when the cabinet activates the carousel with auto carousel enabled, then hides it
 * half a second after control is in the lobby context. While the banner is shown, Update checks
 * the control context every frame, and holdRoutine lets only one hide delay run at a time.
 */
using System.Collections;
using System.Collections.Generic;
using com.telbeno.cabinet;
using UnityEngine;

public class PilotBanner : MonoBehaviour
{
    public GameObject banner;

    [HideInInspector]
    public bool currentState;
    
    private Coroutine holdRoutine;
    
    void Start()
    {        
        // Subscribed in Start and removed in OnDestroy. The banner starts in currentState, which
        // is false unless set earlier.
        Cabinet.model.onCarrousellActivated += OnCarrousellActivated;

        banner.gameObject.SetActive(currentState);
    }

    private void OnCarrousellActivated()
    {
        if (Cabinet.model.ExecuteAutoCarrousel)
        {
            currentState = true;
            banner.gameObject.SetActive(currentState);
        }
    }

    void OnDestroy()
    {
        Cabinet.model.onCarrousellActivated -= OnCarrousellActivated;
    }
    
    void Update()
    {
        if (!currentState)
        {
            return;
        }
        
        if (holdRoutine != null)
        {
            return;
        }
        
        if (GameTerminal.Instance == null)
        {
            return;
        }
        
        var controlContext = GameTerminal.Instance.hardwareControl.ContextOwner;
     
        if (controlContext == com.telbeno.cabinet.context.ControlContext.Lobby)
        {
            if (holdRoutine != null)
            {
                StopCoroutine(holdRoutine);
            }
            
            // The callback clears holdRoutine, so a later carousel activation can start a new hide
            // delay.
            holdRoutine = StartCoroutine(HoldRoutine(() => 
            {                
                currentState = false;
                banner.gameObject.SetActive(currentState);
                holdRoutine = null;
            }));
        }
    }

    private IEnumerator HoldRoutine(System.Action callback)
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 holds the banner visible.
        yield return new WaitForSeconds(0.5f);
        callback?.Invoke();
    }
}
