/*
 * Plain state objects for the cabinet's issues and disabled state. CabinetStatus holds tilt
 * status, drop phase, the current disable reason and session flags. The cabinet counts as disabled
 * whenever currentDisabledReason is set, and as offline only when that reason's type is
 * OFFLINE_ERROR. The clone methods make shallow copies; CabinetDisableReason's clone also clones
 * its tilt status.
 */
#region

using com.telbeno.cabinet.fsm;
using com.telbeno.common.model;
using com.telbeno.common.utils;
using UnityEngine;


#endregion

namespace com.telbeno.cabinet
{
    public class CabinetIssues
    {
        public bool offline;

        public bool terminalDisabled;
        public string terminalDisabledReason;
        public string terminalDisabledCode;

        public bool locationClosed;

        /// <summary>
        /// True if any one of the three conditions holds; the disabled reason and code strings do
        /// not affect it.
        /// </summary>
        public bool hasIssues => offline || terminalDisabled || locationClosed;

        public CabinetIssues clone()
        {
            // A shallow copy is enough here because every field is a bool or a string.
            return (CabinetIssues) this.MemberwiseClone();
        }
    }

    public class CabinetDisableReason
    {
        public CabinetDisableReasonType type;
        public CabinetState originalState;
        public string message;
        public TiltStatus currentTiltStatus;

        public bool offline;

        public CabinetDisableReason(CabinetDisableReasonType type, CabinetState originalState, string message)
        {
            this.type = type;
            this.originalState = originalState;
            this.message = message;
            // offline is derived once, at construction. Changing type afterwards does not update
            // it.
            offline = type == CabinetDisableReasonType.OFFLINE_ERROR;
        }

        public CabinetDisableReason clone()
        {
            var o = (CabinetDisableReason) MemberwiseClone();
            // currentTiltStatus is not set by the constructor, so it must be assigned before clone
            // is called, or this line throws NullReferenceException.
            o.currentTiltStatus = currentTiltStatus.clone();
            return o;
        }
    }


    public class CabinetStatus
    {
        #region TiltStuff

        public TiltStatus tilts;

        #endregion

        public DropPhase currentDropPhase;

        #region Disabled Reasons

        public CabinetDisableReason currentDisabledReason;

        public bool jackpotScreenOpened;

        public bool HasDoorIssues => tilts.hasOpenDoors;

        public bool HasPrinterIssues => tilts.hasPrinterErrors;

        public bool isCabinetDisabled => currentDisabledReason != null;

        #endregion

        public bool playStarted;

        public bool inGame;

        #region Status

        #region Connectivity Settings

        public bool online = true;

        #endregion

        public bool session_active;
        public bool terminalEnabled;
        public bool isGameLoading;

        public CabinetStatus()
        {
            // Creating tilts here lets HasDoorIssues and HasPrinterIssues read it without a null
            // check.
            tilts = new TiltStatus();
        }

        #endregion

        /// <summary>
        /// Reads the shared Cabinet.status rather than this instance, and is false whenever there
        /// is no disable reason.
        /// </summary>
        public bool Offline => Cabinet.status.currentDisabledReason != null && Cabinet.status.currentDisabledReason.type == CabinetDisableReasonType.OFFLINE_ERROR;

        #region Temporary Stuff

        public void startChecker()
        {
            TiltsHelper.startChecker();
        }

        public void stopChecker()
        {

            TiltsHelper.stopChecker();
        }

        #endregion

        public override string ToString()
        {
            return JsonUtils.toJson(this);
        }
    }
}
