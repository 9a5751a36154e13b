/*
 * Presents the 32-bit and 64-bit AudioSDK entries from AppBuilder as one application, through a
 * single shared instance. Each query asks the x86 entry first and falls back to the x64 one, so
 * when both are installed the x86 path and version win. IsInstalled is true if either entry is
 * installed. When neither is, the path is an empty string and the version is 0.0.0.0.
 */
using System;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;


namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    // AudioSDKのパッチは、パスを見て動作するのではなく、登録されているかどうかを見て判定し、パスを見て置き換えるため、
    // 特殊処理を行うために専用で実装する。
    class AppAudioSDK : IDSSApp
    {
        private static AppAudioSDK _singleInstance = new AppAudioSDK();

        internal static AppAudioSDK GetInstance()
        {
            return _singleInstance;
        }


        // AudioSDKの構成要素
        IDSSApp appAudioSDKx86 = AppBuilder.GetAppInfo(SOLLATRAAppType.AUDIOSDK_X86);
        /// <summary>
        /// Both component entries are fetched once, when the shared instance is created during type
        /// initialisation.
        /// </summary>
        IDSSApp appAudioSDKx64 = AppBuilder.GetAppInfo(SOLLATRAAppType.AUDIOSDK_X64);
        


        AppAudioSDK()
        {
        }


        
        public string GetInstalledPath()
        {
            if (this.appAudioSDKx86.IsInstalled())
            {
                return this.appAudioSDKx86.GetInstalledPath();
            }
            else if (this.appAudioSDKx64.IsInstalled())
            {
                return this.appAudioSDKx64.GetInstalledPath();
            }
            return string.Empty;
        }


        public virtual string GetBackupFolderName()
        {
            return "AudioSDK";
        }


        public string ExpandPathDefinition(string pathDef)
        {
            // The path definition argument is ignored; every definition expands to the installed
            // AudioSDK path, or to an empty string when none is installed.
            return GetInstalledPath();
        }


        public Version GetVersion()
        {
            if (this.appAudioSDKx86.IsInstalled())
            {
                return this.appAudioSDKx86.GetVersion();
            }
            else if (this.appAudioSDKx64.IsInstalled())
            {
                return this.appAudioSDKx64.GetVersion();
            }

            return new Version(0, 0, 0, 0);
        }



        public bool IsInstalled()
        {
            return this.appAudioSDKx86.IsInstalled() || this.appAudioSDKx64.IsInstalled();
        }


        public string GetApplicationName()
        {
            return "AudioSDK";
        }





        public virtual SOLLATRAProcessType GetConfirmExitTarget()
        {
            return SOLLATRAProcessType.R7_DictationModule | SOLLATRAProcessType.R7_TranscriptionModule | SOLLATRAProcessType.DeviceCustomizationProgram3 | SOLLATRAProcessType.ODMS_Express2;
        }

        public virtual SOLLATRAProcessType GetAutoExitTarget()
        {
            // These flags are combined with bitwise OR, so callers receive one value naming every
            // process to close automatically.
            return SOLLATRAProcessType.Notification | SOLLATRAProcessType.UpdateManager | SOLLATRAProcessType.R7_DictationModule | SOLLATRAProcessType.R7_TranscriptionModule | SOLLATRAProcessType.ODMS_Express2 | SOLLATRAProcessType.DeviceDetector5 | SOLLATRAProcessType.OAC_Client | SOLLATRAProcessType.WCS | SOLLATRAProcessType.WD | SOLLATRAProcessType.RCT;
        }

    }
}
