/*
 * Bit flags naming each application process the installer may need to stop or restart, plus masks
 * that group the processes of one product. Each single process owns one bit. The group names are
 * ORs of those bits, so several groups share bits such as ODMS_Express or DeviceDetector4, and one
 * value can match more than one group. Testing for one process therefore means masking with its
 * single bit, not comparing with a group.
 */
namespace Minoza.SOLLATRA.PatchInstaller.Common
{
    using System;

    [Flags]
    enum SOLLATRAProcessType : int
    {
        /// <summary>
        /// The empty set; a mask that contains none of the tested processes ANDs to this.
        /// </summary>
        None = 0,
        /// <summary>
        /// 1:Not exist in Std
        /// </summary>
        DictationModule =                       0x00000001,
        /// <summary>
        /// 2:Not exist in Std
        /// </summary>
        TranscriptionModule =                   0x00000002,
        SystemConfigurationProgram =            0x00000004,
        LicenseManager =                        0x00000008,
        DeviceCustomizationProgram =            0x00000010,
        /// <summary>
        /// 32:Not exist in Std (SOLLATRA hub client;too slow to close, so close instantly.
        /// </summary>
        RepositoryService =                     0x00000020,
        ODMS_Express =                          0x00000040,
        DeviceDetector4 =                       0x00000080,
        DirectrecConfigTool =                   0x00000100,
        FileDownloader =                        0x00000200,
        Notification =                          0x00000400,
        UpdateManager =                         0x00000800,
        LAService =                             0x00001000,
        DeviceManagerSDK=                       0x00002000,
        UAService =                             0x00004000, 

        //bit width 0x00010000 is for Std!!
        Std_DictationModule =                   0x00010000,
        /// <summary>
        /// Bits 0x8000, 0x40000 and 0x80000 stay unused between the base, Std and R7 blocks.
        /// </summary>
        Std_TranscriptionModule =               0x00020000,
        
        //bit width 0x00100000 is for R7!!
        R7_DictationModule =                    0x00100000,
        R7_TranscriptionModule =                0x00200000,
        DeviceCustomizationProgram3 =           0x00400000,
        ODMS_Express2 =                         0x00800000,
        DeviceDetector5 =                       0x01000000,
        OAC_Client =                            0x02000000,
        WCS =                                   0x04000000,
        WD =                                    0x08000000,
        WcsSettings =                           0x10000000,

        RCT =                                   0x20000000,

        /// <summary>
        /// Works out to 0x6CC1: 0x1 | 0x40 | 0x80 | 0x400 | 0x800 | 0x2000 | 0x4000.
        /// </summary>
        DM_Processes  = 
            DictationModule |
            ODMS_Express |
            DeviceDetector4 |
            Notification |
            UpdateManager |
            DeviceManagerSDK |
            UAService,
        /// <summary>
        /// Same set as DM_Processes with TranscriptionModule (0x2) in place of DictationModule,
        /// giving 0x6CC2.
        /// </summary>
        TM_Processes  = 
                    TranscriptionModule |
                    ODMS_Express |
                    DeviceDetector4 |
                    Notification |
                    UpdateManager |
                    DeviceManagerSDK |
                    UAService,
        /// <summary>
        /// The shared members merge, so the union is 0x6CC3, one bit more than either half.
        /// </summary>
        ODMS_Processes = DM_Processes | TM_Processes,

        SCP_Processes = SystemConfigurationProgram,
        DCP_Processes = DeviceCustomizationProgram | DeviceManagerSDK,
        /// <summary>
        /// Equals SCP_Processes | DCP_Processes.
        /// </summary>
        MT_Processes = SystemConfigurationProgram | DeviceCustomizationProgram | DeviceManagerSDK,
        LM_Processes = LicenseManager | LAService,

        FD_Processes = FileDownloader | DeviceManagerSDK,

        RS_Processes = RepositoryService,
        DD4_Processes = DeviceDetector4 | DeviceManagerSDK,
        
        StdDM_Processes = Std_DictationModule | DeviceDetector4 | DirectrecConfigTool | UpdateManager | DeviceManagerSDK,
        StdTM_Processes = Std_TranscriptionModule | DeviceDetector4 | UpdateManager | DeviceManagerSDK,
        /// <summary>
        /// Equals StdDM_Processes | StdTM_Processes, value 0x32980; AppStd returns it as the set of
        /// processes to close automatically.
        /// </summary>
        Std_Processes = Std_DictationModule | Std_TranscriptionModule | DeviceDetector4 | DirectrecConfigTool | UpdateManager | DeviceManagerSDK,

        /// <summary>
        /// OBSOLETE for ODMS-R5 ProofPlayer
        /// </summary>
        EXP_Processes = ODMS_Express | DictationModule | TranscriptionModule | DeviceManagerSDK,

        /// <summary>
        /// The DM group includes WD; the TM group below does not.
        /// </summary>
        R7DM_Processes = R7_DictationModule | ODMS_Express2 | DeviceDetector5 | OAC_Client | WD | Notification | UpdateManager,
        R7TM_Processes = R7_TranscriptionModule | ODMS_Express2 | DeviceDetector5 | OAC_Client | Notification | UpdateManager,
        /// <summary>
        /// Equals R7DM_Processes | R7TM_Processes.
        /// </summary>
        ODMSR7_Processes = R7_DictationModule | R7_TranscriptionModule | ODMS_Express2 | DeviceDetector5 | OAC_Client | WD | Notification | UpdateManager,

        R7DCP_Processes = DeviceCustomizationProgram3,
        DD5_Processes = DeviceDetector5,
        R7EXP_Processes = ODMS_Express2 | R7_DictationModule | R7_TranscriptionModule,
        OAC_Processes = OAC_Client,
        WCS_Processes = WCS,

        RCT_Processes = RCT
    }
}
