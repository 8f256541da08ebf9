/*
 * Acts as the front for cabinet storage. initialize wires one storage backend into a new AuditLog
 * and into the given meter API, then records one audit internal control event. After that, the
 * meter and play-log methods forward to those objects. initialize must run before any of those
 * methods, because they use the fields it sets.
 */
namespace com.telbeno.cabinet
{

using System;
using System.Collections.Generic;
using com.telbeno.cabinet.compliance;
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using com.telbeno.cabinet.storage;
using com.telbeno.common.log;
using com.telbeno.common.meters;
using com.telbeno.common.model;
using Newtonsoft.Json;
using com.telbeno.common.storage;

public class RAMManager {
    private readonly static ILog logger = LoggerFactory.getLogger(typeof(RAMManager));

    private IStorage storage;
    private IMeterAPI _meterAPI;
    private AuditLog auditLog;
    private bool initialized = false;

    #region accessors

    public IMeterAPI Meters { get { return _meterAPI; } }

    #endregion

    #region PUBLIC_API
    public void initialize(IStorage storage, IMeterAPI meterAPI) {

        this.storage = storage;
        _meterAPI = meterAPI;

        auditLog = new AuditLog();
        auditLog.initialize(this.storage);

        // The meter API receives the storage before its first increment, so the startup event is
        // stored there. Each call to initialize adds to that meter again.
        meterAPI.initialize(this.storage);

        _meterAPI.incrementMeterValue(SecureStorageKey.AUDIT_INTERAL_CONTROL_EVENT_COUNT_TOTAL);
        initialized = true;
    }

    // ----- METERS -----

    public void incrementMeterValue(SecureStorageKey meter, long increment = 1)
    {
        // The default increment of 1 lets callers raise a count meter without passing an amount.
        _meterAPI.incrementMeterValue(meter, increment);
    }

    public long getMeterValue(SecureStorageKey meter)
    {
       return this._meterAPI.getMeterValue(meter);
    }

    public void setGameMeter(string game, string gameId, SecureStorageKey meter, long value)
    {
        _meterAPI.setGameMeter(game, gameId, meter, value);
    }

    public long getGameMeter(string game, string gameId, SecureStorageKey meter)
    {
        return _meterAPI.getGameMeter(game, gameId, meter);
    }

    public void clearMeters()
    {
        _meterAPI.clear();
    }
    // ----- AUDIT EVENT LOG -----

    public void auditLogEvent(EventLog log)
    {
    }

    public List<EventLog> listEventLogs(EventLog.LogType logType)
    {
        return null;
    }

    // ----- AUDIT PLAY LOG -----
    public void auditLogPlay(GameRecallLog log)
    {
        // Play logs go to the AuditLog created in initialize, which uses the same storage as the
        // meters.
        auditLog.auditLogPlay(log);
    }
    public List<GameRecallLog> listPlayLogs()
    {
        return auditLog.listPlayLogs();
    }

    // ----- AUTH ERROR -----
    public void auditLogAuthError(String reason)
    {
    }

    // ----- AUDIT VOUCHER LOG -----
    public void auditLogVoucher(TicketInfo ticket)
    {
    }

    public List<TicketInfo> listVoucherLogs()
    {
        return null;
    }

    public void auditLogInvalidChecksum(InvalidChecksumError error)
    {
    }

    public void clear()
    {
        logger.DEBUG(LogCategory.CABINET, "RESETING RAM");
        // Only the meters are reset here; the play audit log is left as it is.
        clearMeters();
    }
    #endregion
}
}
