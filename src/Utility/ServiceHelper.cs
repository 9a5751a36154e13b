/*
 * Drives one Windows service, named at construction, through the Service Control Manager. Each
 * public method passes its advapi32 call to Control, which opens the manager and the service, runs
 * the call on a SERVICE_STATUS and turns dwCurrentState into a ServiceState. A failure at any step
 * is logged and becomes Unknown. StartService also polls QueryServiceState until the service
 * leaves StartPending or the wait runs out.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    /// <summary>
    /// Windowsサービスの状態取得、停止、開始を行う
    /// </summary>
    class ServiceHelper
    {
        /// <summary>
        /// SERVICE_STATUS.dwCurrentState; Unknown means the state could not be told.
        /// </summary>
        internal enum ServiceState : int
        {
            /// <summary>
            /// Real service states start at 1, so 0 cannot clash with a state the service reports.
            /// </summary>
            Unknown = 0,
            Stopped = 1,
            StartPending = 2,
            StopPending = 3,
            Running = 4,
            ContinuePending = 5,
            PausePending = 6,
            Paused = 7
        }

        /// <summary>
        /// Win32 access rights and control codes, passed unchanged to the native calls.
        /// </summary>
        private const uint SC_MANAGER_CONNECT = 0x0001;
        private const uint SERVICE_QUERY_STATUS = 0x0004;
        private const uint SERVICE_START = 0x0010;
        private const uint SERVICE_STOP = 0x0020;
        private const uint SERVICE_CONTROL_STOP = 0x00000001;

        /// <summary>
        /// StartService waits up to this many checks, 250 ms apart, for the service to run.
        /// </summary>
        private const int StartWaitCount = 40;

        private string _serviceName;

        internal ServiceHelper(string serviceName)
        {
            _serviceName = serviceName;
        }

        internal ServiceState QueryServiceState()
        {
            // The anonymous method matches ServiceCall and fills the status that Control then
            // reads.
            return Control(delegate(IntPtr service, ref SERVICE_STATUS status)
            {
                return QueryServiceStatus(service, ref status);
            });
        }

        /// <summary>
        /// Returns the state right after the stop request.
        /// </summary>
        internal ServiceState StopService()
        {
            return Control(delegate(IntPtr service, ref SERVICE_STATUS status)
            {
                return ControlService(service, SERVICE_CONTROL_STOP, ref status);
            });
        }

        /// <summary>
        /// Returns Running once the service runs, or the last state seen when the wait ends.
        /// </summary>
        internal ServiceState StartService()
        {
            ServiceState state = Control(delegate(IntPtr service, ref SERVICE_STATUS status)
            {
                // This three-argument call binds to the extern StartService, not to this method.
                // Because of &&, a failed start skips the query, the call counts as failed, and
                // Control returns Unknown. That includes starting a service that is already
                // running.
                return StartService(service, 0, null) && QueryServiceStatus(service, ref status);
            });
            // The wait lasts at most 40 x 250 ms = 10 s. It ends early as soon as the state is
            // Running, Stopped, Unknown or anything else other than StartPending.
            for (int i = 0; i < StartWaitCount && state == ServiceState.StartPending; i++)
            {
                Thread.Sleep(250);
                // Each check goes through Control, which opens and closes its handles every time.
                state = QueryServiceState();
            }
            return state;
        }

        /// <summary>
        /// The ref parameter lets the native call write into the status that Control created.
        /// </summary>
        private delegate bool ServiceCall(IntPtr service, ref SERVICE_STATUS status);

        /// <summary>
        /// Opens the service, makes the call and closes the handles; any failure is logged and
        /// answered with Unknown.
        /// </summary>
        private ServiceState Control(ServiceCall call)
        {
            IntPtr manager = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;
            try
            {
                // Null machine and database names mean the local machine's active service
                // database.
                manager = OpenSCManager(null, null, SC_MANAGER_CONNECT);
                if (manager == IntPtr.Zero)
                {
                    LogHelper.outErrorLog("OpenSCManager failed.");
                    return ServiceState.Unknown;
                }
                // Every call asks for query, start and stop rights together. Without any one of
                // them OpenService fails, so even a status query answers Unknown.
                service = OpenService(manager, _serviceName, SERVICE_QUERY_STATUS | SERVICE_START | SERVICE_STOP);
                if (service == IntPtr.Zero)
                {
                    LogHelper.outErrorLog(String.Format("OpenService failed.[{0}]", _serviceName));
                    return ServiceState.Unknown;
                }
                SERVICE_STATUS status = new SERVICE_STATUS();
                if (!call(service, ref status))
                {
                    LogHelper.outErrorLog(String.Format("Service control failed.[{0}]", _serviceName));
                    return ServiceState.Unknown;
                }
                // The native state number is cast unchanged to the enum.
                return (ServiceState)status.dwCurrentState;
            }
            catch (Exception ex)
            {
                LogHelper.outErrorLog(ex, "ServiceHelper caught an exception!");
                return ServiceState.Unknown;
            }
            finally
            {
                // The finally block runs on every return and closes the service handle before the
                // manager handle that opened it.
                if (service != IntPtr.Zero)
                {
                    CloseServiceHandle(service);
                }
                if (manager != IntPtr.Zero)
                {
                    CloseServiceHandle(manager);
                }
            }
        }

        /// <summary>
        /// Sequential layout mirrors the native SERVICE_STATUS of seven 32-bit fields, so int has
        /// the same size as DWORD.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SERVICE_STATUS
        {
            public int dwServiceType;
            public int dwCurrentState;
            public int dwControlsAccepted;
            public int dwWin32ExitCode;
            public int dwServiceSpecificExitCode;
            public int dwCheckPoint;
            public int dwWaitHint;
        }

        /// <summary>
        /// Strings are marshalled with the DllImport default character set.
        /// </summary>
        [DllImport("advapi32", SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

        [DllImport("advapi32", SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string serviceName, uint desiredAccess);

        [DllImport("advapi32", SetLastError = true)]
        private static extern bool QueryServiceStatus(IntPtr hService, ref SERVICE_STATUS serviceStatus);

        [DllImport("advapi32", SetLastError = true)]
        private static extern bool ControlService(IntPtr hService, uint control, ref SERVICE_STATUS serviceStatus);

        /// <summary>
        /// Shares its name with the instance method StartService(). The parameter lists differ, so
        /// each call picks one unambiguously.
        /// </summary>
        [DllImport("advapi32", SetLastError = true)]
        private static extern bool StartService(IntPtr hService, int numServiceArgs, string[] serviceArgVectors);

        [DllImport("advapi32", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);
    }
}
