namespace Minoza.SOLLATRA.PatchInstaller.Common
{
    /// <summary>
    /// パッチインストールのエラーコード
    /// </summary>
    enum PatchError : int
    {
        /// <summary>
        /// インストール成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// パッチインストーラの内部エラー
        /// </summary>
        Patch_Internal_Error = 1,
        /// <summary>
        /// 上位パッチがインストール済み
        /// </summary>
        Newer_Patch_Installed = 105,
        /// <summary>
        /// 対象アプリケーションがインストールされていない
        /// </summary>
        Target_Not_Installed = 100,
        /// <summary>
        /// 対象アプリケーションのバージョンエラー
        /// </summary>
        Target_Version_Error = 101,
        /// <summary>
        /// 対象アプリケーションのバージョンが古い
        /// </summary>
        Target_Version_Older = 102,
        /// <summary>
        /// 対象アプリケーションのバージョンが新しい
        /// </summary>
        Target_Version_Newer = 103,
        /// <summary>
        /// 起動中
        /// </summary>
        Target_App_Running=104,
        /// <summary>
        /// 管理者権限が必要
        /// </summary>
        Admin_Privileges_Required = 106,
        /// <summary>
        /// Outlook未インストールまたは、バージョンが古い
        /// </summary>
        Outlook_Version_Older = 107
    }
}
