/*
 * Maps application kinds and process kinds to the objects that handle them. GetAppInfo returns one
 * shared object per SOLLATRAAppType. Most of these are class singletons; three are plain
 * SOLLATRAAppBase fields. GetMultiProcessInfo splits a SOLLATRAProcessType flag set into single
 * bits and asks GetProcessInfo for the handler of each. MainTargetApp is shared static state, read
 * elsewhere, for example by PatchGUI when it names the target in an error message.
 */
using System.Collections.Generic;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// アプリケーション種別、プロセス種別から各クラスのインスタンスを取得する
    /// </summary>
    static class AppBuilder
    {
        /// <summary>
        /// These need nothing beyond their own Install key, so they have no class of their own.
        /// </summary>
        private static readonly IDSSApp appEXP2 = new SOLLATRAAppBase("ODMS Express2",
            new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSExpress2\Install", "Path"),
            new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\ODMSExpress2\Install", "Version"),
            "EXP2");
        /// <summary>
        /// Differs from the x64 entry only in the registry view. HKEY_LOCAL_MACHINE opens the
        /// default view, while HKEY_LOCAL_MACHINE_X64 opens the 64-bit view. The key path, value
        /// names and display name are the same.
        /// </summary>
        private static readonly IDSSApp appAudioSDKx86 = new SOLLATRAAppBase("AudioSDK",
            new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\AudioSDK\Install", "Path"),
            new RegistryInfo(RegType.HKEY_LOCAL_MACHINE, @"SOFTWARE\MINOZA\AudioSDK\Install", "Version"),
            "AudioSDK");
        private static readonly IDSSApp appAudioSDKx64 = new SOLLATRAAppBase("AudioSDK",
            new RegistryInfo(RegType.HKEY_LOCAL_MACHINE_X64, @"SOFTWARE\MINOZA\AudioSDK\Install", "Path"),
            new RegistryInfo(RegType.HKEY_LOCAL_MACHINE_X64, @"SOFTWARE\MINOZA\AudioSDK\Install", "Version"),
            "AudioSDK");

        /// <summary>
        /// パッチ適用対象のアプリケーション(CheckTargetAppConditionsで設定)
        /// </summary>
        internal static IDSSApp MainTargetApp { get; set; }

        /// <summary>
        /// The single instance of the type, or null for a type that has no class.
        /// </summary>
        internal static IDSSApp GetAppInfo(SOLLATRAAppType type)
        {
            // Several classes, such as AppODMSDM or AppDD4, are returned both here and by
            // GetProcessInfo, so the application and the process handler are the same object.
            switch (type)
            {
                case SOLLATRAAppType.ODMS_DM: return AppODMSDM.GetInstance();
                case SOLLATRAAppType.ODMS_TM: return AppODMSTM.GetInstance();
                case SOLLATRAAppType.ODMS: return AppODMS.GetInstance();
                case SOLLATRAAppType.SCP: return AppSCP.GetInstance();
                case SOLLATRAAppType.DCP: return AppDCP.GetInstance();
                case SOLLATRAAppType.MT: return AppMT.GetInstance();
                case SOLLATRAAppType.LM: return AppLM.GetInstance();
                case SOLLATRAAppType.FD: return AppFD.GetInstance();
                case SOLLATRAAppType.RS: return AppRS.GetInstance();
                case SOLLATRAAppType.EXP: return AppExpress.GetInstance();
                case SOLLATRAAppType.STD_DM: return AppStdDM.GetInstance();
                case SOLLATRAAppType.STD_TM: return AppStdTM.GetInstance();
                case SOLLATRAAppType.STD: return AppStd.GetInstance();
                case SOLLATRAAppType.ODMSR7_DM: return AppODMSR7DM.GetInstance();
                case SOLLATRAAppType.ODMSR7_TM: return AppODMSR7TM.GetInstance();
                case SOLLATRAAppType.ODMSR7: return AppODMSR7.GetInstance();
                case SOLLATRAAppType.DD4: return AppDD4.GetInstance();
                // Returning the field gives the same object on every call, as GetInstance does for
                // the classes.
                case SOLLATRAAppType.EXP2: return appEXP2;
                case SOLLATRAAppType.OACClient: return AppOACClient.GetInstance();
                case SOLLATRAAppType.CODEC: return AppCodec.GetInstance();
                case SOLLATRAAppType.AUDIOSDK_X86: return appAudioSDKx86;
                case SOLLATRAAppType.AUDIOSDK_X64: return appAudioSDKx64;
                // AUDIOSDK has its own class, so it is a different object from the AUDIOSDK_X86
                // and AUDIOSDK_X64 fields.
                case SOLLATRAAppType.AUDIOSDK: return AppAudioSDK.GetInstance();
                default: return null;
            }
        }

        /// <summary>
        /// The handler of each set bit, in bit order; bits with no handler are skipped.
        /// </summary>
        internal static IList<IProcessHandler> GetMultiProcessInfo(SOLLATRAProcessType types)
        {
            List<IProcessHandler> list = new List<IProcessHandler>();
            // Only bits 0 through 30 are tested.
            for (int bit = 0; bit < 31; bit++)
            {
                // Example: types = 5 (bits 0 and 2). Bit 0 gives 1, and 5 & 1 == 1, so it is
                // looked up. Bit 1 gives 2, and 5 & 2 == 0, so it is skipped. Bit 2 gives 4, which
                // is looked up.
                SOLLATRAProcessType type = (SOLLATRAProcessType)(1 << bit);
                // A types value of 0 matches no bit and gives an empty list. A group value such as
                // DD4_Processes is looked up bit by bit, never as a whole.
                IProcessHandler handler = ((types & type) == type) ? GetProcessInfo(type) : null;
                if (handler != null)
                {
                    list.Add(handler);
                }
            }
            return list;
        }

        /// <summary>
        /// From GetMultiProcessInfo only single-bit values arrive here. A bit with no case gives
        /// null, which the caller drops.
        /// </summary>
        private static IProcessHandler GetProcessInfo(SOLLATRAProcessType type)
        {
            switch (type)
            {
                case SOLLATRAProcessType.DictationModule: return AppODMSDM.GetInstance();
                case SOLLATRAProcessType.TranscriptionModule: return AppODMSTM.GetInstance();
                case SOLLATRAProcessType.SystemConfigurationProgram: return AppSCP.GetInstance();
                case SOLLATRAProcessType.ODMS_Express: return AppExpress.GetInstance();
                case SOLLATRAProcessType.DeviceDetector4: return AppDD4.GetInstance();
                case SOLLATRAProcessType.FileDownloader: return AppFD.GetInstance();
                // Notification, UpdateManager, DeviceManagerSDK, UAService, WCS and WcsSettings
                // are process-only handlers that GetAppInfo never returns.
                case SOLLATRAProcessType.Notification: return ProcNotification.GetInstance();
                case SOLLATRAProcessType.UpdateManager: return ProcUpdateManager.GetInstance();
                case SOLLATRAProcessType.DeviceManagerSDK: return ProcDeviceManager.GetInstance();
                case SOLLATRAProcessType.UAService: return ProcUAService.GetInstance();
                case SOLLATRAProcessType.Std_DictationModule: return AppStdDM.GetInstance();
                case SOLLATRAProcessType.Std_TranscriptionModule: return AppStdTM.GetInstance();
                case SOLLATRAProcessType.R7_DictationModule: return AppODMSR7DM.GetInstance();
                case SOLLATRAProcessType.R7_TranscriptionModule: return AppODMSR7TM.GetInstance();
                case SOLLATRAProcessType.OAC_Client: return AppOACClient.GetInstance();
                case SOLLATRAProcessType.WCS: return ProcWCS.GetInstance();
                case SOLLATRAProcessType.WcsSettings: return ProcWcsSettings.GetInstance();
                default: return null;
            }
        }
    }
}
