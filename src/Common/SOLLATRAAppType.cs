namespace Minoza.SOLLATRA.PatchInstaller.Common
{
    /// <summary>
    /// SOLLATRAApp type
    /// </summary>
    enum SOLLATRAAppType : int
    {
        /// <summary>
        /// not target
        /// </summary>
        APP_UNKNOWN = 0,
        /// <summary>
        /// ODMS-DM, 認定以前パッチ
        /// </summary>
        ODMS_DM = 1,
        /// <summary>
        /// ODMS-TM
        /// </summary>
        ODMS_TM = 2,
        /// <summary>
        /// ODMS-DM/TM, hotfix
        /// </summary>
        ODMS = 3,
        /// <summary>
        /// Values are persisted codes; keep existing numbers when adding entries.
        /// </summary>
        SCP = 4,
        DCP = 5,
        MT = 6,
        LM = 7,
        FD = 8,
        RS = 9,
        CTX=10,
        TS=11,
        /// <summary>
        /// R5までの専有プロセスを含む
        /// </summary>
        R5=12,
        /// <summary>
        /// ディレクトレック回転時に専有するプロセス(OBSOLETE)
        /// </summary>
        EXP = 13,

        /// <summary>
        /// Standard DM
        /// </summary>
        STD_DM = 14,
        /// <summary>
        /// Standard TM
        /// </summary>
        STD_TM = 15,
        /// <summary>
        /// Std dictation and transcription modules
        /// </summary>
        STD=16,

        /// <summary>
        /// ODMS-R7 DM
        /// </summary>
        ODMSR7_DM=17,
        /// <summary>
        /// ODMS-R7 TM
        /// </summary>
        ODMSR7_TM=18,
        /// <summary>
        /// ODMS-R7 DM+TM
        /// </summary>
        ODMSR7=19,

        DCP3 = 20,
        /// <summary>
        /// Directrec 6000: コンフィグレーション機能
        /// </summary>
        EXP2 = 21,
        OACClient = 22,
        /// <summary>
        /// WCS 1.3.0.1 /2.2.2.0
        /// </summary>
        WCS = 23,
        /// <summary>
        /// DevMgrSDK:PhilipsClaritia
        /// </summary>
        SDK=24,

        /// <summary>
        /// DD4/5
        /// </summary>
        DD4=25,
        DD5=26,
        /// <summary>
        /// DirectRec 6000 Config Tool
        /// </summary>
        DCT = 27,

        /// <summary>
        /// OLE Object Extracter...DD5
        /// </summary>
        OLE=28,
        /// <summary>
        /// DirectRec 5000 Currency activation
        /// </summary>
        CODEC=29,

        /// <summary>
        /// Device Manager Service (ES1 /ES2 /DR5090 /DD5 common)
        /// </summary>
        SERVERVD=30,
        /// <summary>
        /// WCS Device Driver
        /// </summary>
        WD = 31,

        AUDIOSDK_X86 = 32,
        AUDIOSDK_X64 = 33,
        AUDIOSDK = 34,
        /// <summary>
        /// Highest value; new types go after it to keep existing codes stable.
        /// </summary>
        APP_PATCH_MAIN_TARGET = 35
    }
}
