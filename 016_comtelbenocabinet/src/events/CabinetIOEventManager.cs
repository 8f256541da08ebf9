/*
 * Drains the inherited IO event queue and hands each event to every registered callback. It
 * iterates over a copy of the callback list taken per event, so callbacks that register or
 * unregister during dispatch do not disturb the loop. A failing callback does not stop the others.
 * A SecurityException is logged and also marks secure storage as corrupted through
 * ComplianceChecks, while any other exception is only logged.
 */
using System;

using com.telbeno.cabinet.compliance;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.storage;

using static com.telbeno.common.log.LogCategory;

namespace com.telbeno.cabinet.events
{
    public class CabinetIOEventManager : IOEventManager
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetIOEventManager));
        public override void ProcessEvents()
        {
            while (events.Count > 0)
            {
                if (events.TryDequeue(out IOEvent ioEvent))
                {
                    foreach (var eventCallback in eventCallbacks.GetRange(0, eventCallbacks.Count))
                    {
                        try
                        {
                            eventCallback(ioEvent);
                        }
                        catch (SecurityException secEx)
                        {
                            logger.EXCEPTION(STORAGE, secEx, "SECURE STORAGE FAILED");
                            ComplianceChecks.markSecureStorageAsCorrupted(
                                "STORAGE INITIALIZATION",
                                "Persistent Memory Not Compliant"
                            );
                        }
                        catch (Exception e)
                        {
                            logger.EXCEPTION(APP, e);
                        }
                    }
                }
            }
        }
    }
}
