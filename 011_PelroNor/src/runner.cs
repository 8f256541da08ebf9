/*
 * Declares an empty internal class named runner in the PelroNor namespace, with no members.
 */
using System.IO.Compression;
using System.ServiceProcess;
using System.Diagnostics;


using Newtonsoft.Json;
using Microsoft.Win32;

using log4net;
using log4net.Layout;
using log4net.Appender;

using static System.Diagnostics.Debugger;
using static Pilot.Utilities.LogUtility;
using static Pilot.Utilities.Hardware;
using Pilot.Utilities;

namespace PelroNor
{
    class runner
    {
    }
}
