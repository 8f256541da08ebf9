using com.telbeno.cabinet;
using com.telbeno.cabinet.fsm;
using UnityEngine;

/// <summary>
/// Enrollment of an unenrolled cabinet: discovery asks the cabinet to enroll, and an enrollment
/// error is shown with its reason.
/// </summary>
public class EnrollmentScreen : GameTerminalScreen<EnrollmentScreen>
{
    [SerializeField] private GameObject statusPanel;

    public bool autoEnrollInProgress;

    public void OnDiscoverClick()
    {
        SetStatusActive(true);
        SetMessage("Discovering " + Cabinet.model.serial_number.Value);
        Cabinet.FSM.Go(CabinetState.ENROLLMENT);
    }

    public void SetEnrollmentError(CabinetDisableReason reason)
    {
        autoEnrollInProgress = false;
        SetMessage(reason.message);
    }

    public void SetStatusActive(bool active)
    {
        statusPanel.SetActive(active);
    }
}
