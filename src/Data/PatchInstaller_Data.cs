/*
 * Holds the parsed patch description and turns path templates that contain bracketed tokens into
 * real paths. PatchTarget and PatchInfoData accept text through setter-only properties and fall
 * back to defaults instead of throwing, while PatchRegistryInfo reads its fields from the child
 * elements of an XML node. ExpandPath replaces one known token at a time. It asks the matching
 * application object for application tokens and reads the static PatchInfoData.MainPatchInfoData
 * for patch tokens, whose replacements may themselves contain further tokens. MainPatchInfoData
 * must therefore be assigned before patch tokens are expanded; otherwise those tokens stay in the
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;
using Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp;

namespace Minoza.SOLLATRA.PatchInstaller.Data
{
    /// <summary>
    /// Describes which application and version a patch applies to, and how versions are compared;
    /// values arrive as strings and are parsed when assigned.
    /// </summary>
    class PatchTarget
    {
        private SOLLATRAAppType _target;
        private Version _version;
        /// <summary>
        /// Stays ANY until a valid operation string is assigned.
        /// </summary>
        private CompareOperation _compare = CompareOperation.ANY;

        internal SOLLATRAAppType GetTargetApp()
        {
            return _target;
        }

        internal Version GetVersion()
        {
            return _version;
        }

        internal CompareOperation GetCompareOperation()
        {
            return _compare;
        }

        internal string TargetAppStr
        {
            set
            {
                try
                {
                    // Unknown names fall back to APP_UNKNOWN. As with any Enum.TryParse call, a
                    // numeric string parses even if it names no defined member.
                    if (!Enum.TryParse<SOLLATRAAppType>(value, out _target))
                    {
                        _target = SOLLATRAAppType.APP_UNKNOWN;
                    }
                }
                catch
                {
                    _target = SOLLATRAAppType.APP_UNKNOWN;
                }
            }
        }

        internal string VersionStr
        {
            set
            {
                try
                {
                    // For example, "1.2.3" gives Major 1, Minor 2, Build 3 and Revision -1, while
                    // null, "" or "abc" fall back to version 0.0.
                    _version = new Version(value);
                }
                catch
                {
                    _version = new Version();
                }
            }
        }

        internal string CompareOperationStr
        {
            set
            {
                try
                {
                    if (!Enum.TryParse<CompareOperation>(value, out _compare))
                    {
                        _compare = CompareOperation.ANY;
                    }
                }
                catch
                {
                    _compare = CompareOperation.ANY;
                }
            }
        }
    }

    /// <summary>
    /// Registry location and expected value, read from the children of an XML node; registry tasks
    /// such as TaskRegistryRestoreValue take their target from it.
    /// </summary>
    class PatchRegistryInfo
    {
        private RegType _key;
        private string _subKey;
        private string _valueName;
        private RegValueKind _valueKind;
        private string _value;

        internal PatchRegistryInfo(System.Xml.XmlNode node)
        {
            ParseNode(node);
        }

        private void ParseNode(System.Xml.XmlNode node)
        {
            // A null node leaves every field at its default, so the string properties then return
            // null rather than empty strings.
            if (node == null)
            {
                return;
            }
            Dictionary<string, string> misc = XmlUtil.GetChildNodesDictionary(node);

            try
            {
                // Enum.Parse is case-sensitive here. A missing Key maps to None through the
                // default text, and an unrecognised one is caught and also becomes None.
                _key = (RegType)Enum.Parse(typeof(RegType),
                    XmlUtil.GetParsedValue(misc, @"Key", @"None"));
            }
            catch
            {
                _key = RegType.None;
            }
            _subKey = XmlUtil.GetParsedValue(misc, @"SubKey", string.Empty);
            _valueName = XmlUtil.GetParsedValue(misc, @"ValueName", string.Empty);
            try
            {
                // A missing ValueKind defaults to STRING, but a value that is present and does not
                // parse becomes UNKNOWN, which TaskRegistryRestoreValue rejects.
                _valueKind = (RegValueKind)Enum.Parse(typeof(RegValueKind),
                    XmlUtil.GetParsedValue(misc, @"ValueKind", @"STRING"));
            }
            catch
            {
                _valueKind = RegValueKind.UNKNOWN;
            }
            _value = XmlUtil.GetParsedValue(misc, @"Value", string.Empty);
        }

        internal RegType Key
        {
            get { return _key; }
        }
        internal string SubKey
        {
            get { return _subKey; }
        }
        internal string ValueName
        {
            get { return _valueName; }
        }
        internal RegValueKind ValueKind
        {
            get { return _valueKind; }
        }
        internal string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Identity and target of the patch being installed; the string setters parse their input and
    /// substitute defaults for bad data.
    /// </summary>
    class PatchInfoData
    {
        /// <summary>
        /// Process-wide instance that ExpandPath reads when expanding patch tokens; it stays null
        /// until assigned.
        /// </summary>
        private static PatchInfoData _mainPatchInfoData = null;
        private ReleaseType _release;
        private Version _version;
        private Guid _guid;
        private uint _revision;
        private string _dispInfo;
        private string _title;

        private PatchTarget _target;
        
        internal static PatchInfoData MainPatchInfoData
        {
            get { return _mainPatchInfoData; }
            set { _mainPatchInfoData = value; }
        }

        internal ReleaseType Release
        {
            get { return _release; }
        }

        internal string ReleaseStr
        {
            set
            {
                try
                {
                    if (!Enum.TryParse<ReleaseType>(value, out _release))
                    {
                        _release = ReleaseType.Unknown;
                    }
                }
                catch
                {
                    _release = ReleaseType.Unknown;
                }
            }
        }

        internal string VersionStr
        {
            set
            {
                try
                {
                    // Invalid or null text gives version 0.0.
                    _version = new Version(value);
                }
                catch
                {
                    _version = new Version();
                }
            }
        }

        internal Version Version
        {
            get 
            {
                // When nothing was ever assigned, each call returns a new 0.0 instance, so callers
                // never receive null.
                if (_version != null)
                {
                    return _version;
                }

                return new Version();
            }
        }

        internal string GUIDStr
        {
            set
            {
                try
                {
                    // Accepts the standard Guid text formats; anything else, including null, gives
                    // the default Guid.
                    _guid = new Guid(value);
                }
                catch
                {
                    _guid = new Guid();
                }
            }
        }

        internal Guid GUID
        {
            get { return _guid; }
        }

        internal string RevisionStr
        {
            set
            {
                // TryParse already yields 0 on failure, so negative or non-numeric text such as
                // "-5" gives revision 0.
                if (!UInt32.TryParse(value, out _revision))
                {
                    _revision = 0;
                }
            }
        }

        internal uint Revision
        {
            get { return _revision; }
        }

        internal string DispInfo
        {
            get { return _dispInfo; }
            set { _dispInfo = value; }
        }

        internal string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        internal PatchTarget Target
        {
            get { return _target; }
            set { _target = value; }
        }
    }

    /// <summary>
    /// Expands a path template such as "[PATCH_BACKUP_ROOT]\\bin\\a.dll" into a real path and
    /// caches the first non-empty result.
    /// </summary>
    class ExpandPath
    {
        private class PathDefInfo
        {
            internal string PathDef;
            internal SOLLATRAAppType AppID;

            internal PathDefInfo(string path, SOLLATRAAppType appID)
            {
                this.PathDef = path;
                this.AppID = appID;
            }
        };

        /// <summary>
        /// Order matters: each pass expands the first entry of this list that occurs anywhere in
        /// the working string, chosen by list position, not by position in the string. Entries with
        /// an application type resolve through that application, and APP_UNKNOWN entries resolve
        /// through ExpandPatchInfo. Four shared tokens map to CODEC and so expand to the same
        /// application's value.
        /// </summary>
        private static readonly PathDefInfo[] PathDefInfoList = {
            new PathDefInfo(@"[ODMS_INST_ROOT]",                SOLLATRAAppType.ODMS),
            new PathDefInfo(@"[SCP_INST_ROOT]",                 SOLLATRAAppType.SCP),
            new PathDefInfo(@"[LM_INST_ROOT]",                  SOLLATRAAppType.LM),
            new PathDefInfo(@"[STANDARD_INST_ROOT]",            SOLLATRAAppType.STD),
            new PathDefInfo(@"[PROR5_INST_ROOT]",               SOLLATRAAppType.R5),
            new PathDefInfo(@"[FD_INST_ROOT]",                  SOLLATRAAppType.FD),
            new PathDefInfo(@"[RS_INST_ROOT]",                  SOLLATRAAppType.RS),
            new PathDefInfo(@"[DCP_INST_ROOT]",                 SOLLATRAAppType.DCP),
            new PathDefInfo(@"[DD4_INST_ROOT]",                 SOLLATRAAppType.DD4),
            new PathDefInfo(@"[DCT_INST_ROOT]",                 SOLLATRAAppType.DCT),
            new PathDefInfo(@"[OLE_INST_ROOT]",                 SOLLATRAAppType.OLE),
            new PathDefInfo(@"[CTX_INST_ROOT]",                 SOLLATRAAppType.CTX),
            new PathDefInfo(@"[TS_INST_ROOT]",                  SOLLATRAAppType.TS),
            new PathDefInfo(@"[SERVERVD_INST_ROOT]",            SOLLATRAAppType.SERVERVD),
            new PathDefInfo(@"[EXPRESS_INST_ROOT]",             SOLLATRAAppType.EXP),
            new PathDefInfo(@"[ODMSR7_INST_ROOT]",              SOLLATRAAppType.ODMSR7),
            new PathDefInfo(@"[DCP3_INST_ROOT]",                SOLLATRAAppType.DCP3),
            new PathDefInfo(@"[DD5_INST_ROOT]",                 SOLLATRAAppType.DD5),
            new PathDefInfo(@"[EXPRESS2_INST_ROOT]",            SOLLATRAAppType.EXP2),
            new PathDefInfo(@"[WCS_INST_ROOT]",                 SOLLATRAAppType.WCS),
            new PathDefInfo(@"[WD_INST_ROOT]",                  SOLLATRAAppType.WD),
            new PathDefInfo(@"[SCPCLIENT_INST_ROOT]",           SOLLATRAAppType.OACClient),
            new PathDefInfo(@"[SHARED_SDK_INST_ROOT]",          SOLLATRAAppType.SDK),
            new PathDefInfo(@"[SHARED_CODEC_INST_ROOT]",        SOLLATRAAppType.CODEC),
            new PathDefInfo(@"[SHARED_DECODER_INST_ROOT]",      SOLLATRAAppType.CODEC),
            new PathDefInfo(@"[SHARED_ENCODER_INST_ROOT]",      SOLLATRAAppType.CODEC),
            new PathDefInfo(@"[SHARED_EFFECTOR_INST_ROOT]",     SOLLATRAAppType.CODEC),
            new PathDefInfo(@"[SHARED_AUDIOSDK_X86_INST_ROOT]", SOLLATRAAppType.AUDIOSDK_X86),
            new PathDefInfo(@"[SHARED_AUDIOSDK_X64_INST_ROOT]", SOLLATRAAppType.AUDIOSDK_X64),
            new PathDefInfo(@"[SHARED_AUDIOSDK_INST_ROOT]",     SOLLATRAAppType.AUDIOSDK),
            new PathDefInfo(@"[PATCH_EXEC_ROOT]",               SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_INSTALLED_XML_ROOT]",      SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_BACKUP_ROOT]",             SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_OFFI_XML_ROOT]",           SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_TEMP_XML_ROOT]",           SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_TEMP_BACKUP_ROOT]",        SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_BACKUP_FOLDER_NAME]",      SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_TARGET_NAME]",             SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_TARGET_VERSION]",          SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_RELEASE_TYPE]",            SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[PATCH_GUID]",                    SOLLATRAAppType.APP_UNKNOWN),
            new PathDefInfo(@"[SYSTEM]",                        SOLLATRAAppType.APP_UNKNOWN),
        };

        private string _rawPath;
        /// <summary>
        /// Partially expanded text; it is changed in place as tokens are replaced and keeps its
        /// state across calls.
        /// </summary>
        private string _working;
        /// <summary>
        /// Cached final result. Empty means not yet computed, so an empty expansion is recomputed
        /// on every call.
        /// </summary>
        private string _expandPath = string.Empty;

        internal ExpandPath(string path)
        {
            _rawPath = path;
            _working = path;
        }

        internal string RawPathString
        {
            get { return _rawPath; }
        }

        internal string GetExpandPath()
        {
            return Expand();
        }

        private bool IsExpandable(out PathDefInfo defInfo)
        {
            defInfo = null;

            // IndexOf is case-sensitive here, so a token written in lower case in the template is
            // never found.
            foreach (PathDefInfo temp in PathDefInfoList)
            {
                int index = _working.IndexOf(temp.PathDef);
                if (0 <= index)
                {
                    // Hit!
                    defInfo = temp;
                    return true;
                }
            }

            return false;
        }

        private bool IsExpandable()
        {
            PathDefInfo defInfo = null;

            return IsExpandable(out defInfo);
        }

        private string Expand()
        {
            if (String.IsNullOrEmpty(_expandPath))
            {
                PathDefInfo defInfo = null;

                // Trace for "[PATCH_BACKUP_ROOT]\\bin\\a.dll": pass 1 gives
                // "[PATCH_INSTALLED_XML_ROOT]\\OriginalFile\\bin\\a.dll". Pass 2 replaces that
                // token with the common application data folder plus
                // "Minoza\\Patch\\[PATCH_BACKUP_FOLDER_NAME]\\...". Later passes fill in the
                // folder name, target version, release type and GUID until no token remains.
                while (IsExpandable(out defInfo))
                {
                    string tempWorking = _working;
                    if (defInfo.AppID != SOLLATRAAppType.APP_UNKNOWN)
                    {
                        _working = ExpandAppInfo(defInfo);
                    }
                    else
                    {
                        _working = ExpandPatchInfo(defInfo);
                    }

                    defInfo = null; // reset

                    // A token that cannot be resolved leaves the string unchanged. IsExpandable
                    // would find that same token again, so the loop stops here, and any later
                    // tokens also remain unexpanded.
                    if (tempWorking.Equals(_working))
                    {
                        // no change, break this loop.
                        break;
                    }
                }

                // cache the expanded path string
                _expandPath = _working;
            }

            return _expandPath;
        }

        /// <summary>
        /// If AppBuilder has no object for the application, or the object reports an empty path,
        /// _working is returned unchanged, which ends the expansion loop.
        /// </summary>
        private string ExpandAppInfo(PathDefInfo defInfo)
        {
            IDSSApp appInfo = AppBuilder.GetAppInfo(defInfo.AppID);
            if (appInfo != null)
            {
                string execPath = appInfo.ExpandPathDefinition(defInfo.PathDef);
                if (!String.IsNullOrEmpty(execPath))
                {
                    _working = RestructPath(_working, defInfo.PathDef, execPath);
                }
            }

            return _working;
        }

        
        private string ExpandPatchInfo(PathDefInfo defInfo)
        {
            string execPath = ExpandPatchInfo(defInfo.PathDef);

            if (!String.IsNullOrEmpty(execPath))
            {
                _working = RestructPath(_working, defInfo.PathDef, execPath);
            }

            return _working;
        }

        /// <summary>
        /// Replaces only the first occurrence of pathDef. Path.Combine returns its second argument
        /// when that argument is rooted, so any text before the token is dropped when the expansion
        /// is an absolute path.
        /// </summary>
        private static string RestructPath(string source, string pathDef, string expand)
        {
            string preStr = string.Empty;
            string postStr = string.Empty;
            if (SplitPath(source, pathDef, out preStr, out postStr)) // path extract successed
            {
                // restruct path as follows
                // [remained preStr][expandPath][remained postStr]
                if (!String.IsNullOrEmpty(preStr))
                {
                    expand = Path.Combine(preStr, expand);
                }
                if (!String.IsNullOrEmpty(postStr))
                {
                    expand = Path.Combine(expand, postStr);
                }
            }

            return expand;
        }

        /// <summary>
        /// Returns null for any token it cannot resolve, and for every token while
        /// MainPatchInfoData is null; the caller then keeps the string unchanged. Several results
        /// are themselves templates with further tokens, which later passes of Expand resolve.
        /// </summary>
        private string ExpandPatchInfo(string pathDef)
        {
            string execPath = null;

            // execPath == null means "execution fault"
            PatchInfoData info = PatchInfoData.MainPatchInfoData;
            if (info != null)
            {
                // ToUpper makes the comparison case-insensitive, although IsExpandable only ever
                // passes the exact list entries.
                switch (pathDef.ToUpper())
                {
                    case "[PATCH_EXEC_ROOT]":
                        execPath = System.Windows.Forms.Application.StartupPath;
                        break;
                    case "[PATCH_INSTALLED_XML_ROOT]":
                        execPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minoza\\Patch\\[PATCH_BACKUP_FOLDER_NAME]\\[PATCH_TARGET_VERSION]\\[PATCH_RELEASE_TYPE]\\[PATCH_GUID]");
                        break;
                    case "[PATCH_BACKUP_ROOT]":
                        execPath = "[PATCH_INSTALLED_XML_ROOT]\\OriginalFile";
                        break;
                    case "[PATCH_OFFI_XML_ROOT]":
                        execPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minoza\\Patch\\[PATCH_BACKUP_FOLDER_NAME]\\[PATCH_TARGET_VERSION]\\Official\\[PATCH_GUID]");
                        break;
                    case "[PATCH_TEMP_XML_ROOT]":
                        execPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minoza\\Patch\\[PATCH_BACKUP_FOLDER_NAME]\\[PATCH_TARGET_VERSION]\\Temporary\\[PATCH_GUID]");
                        break;
                    case "[PATCH_TEMP_BACKUP_ROOT]":
                        execPath = "[PATCH_TEMP_XML_ROOT]\\OriginalFile";
                        break;
                    case "[PATCH_BACKUP_FOLDER_NAME]":
                        // The application's own backup folder name is preferred. If AppBuilder has
                        // no object for the target, the enum name is used instead, for example
                        // APP_UNKNOWN.
                        IDSSApp targetApp = AppBuilder.GetAppInfo(info.Target.GetTargetApp());
                        if (targetApp != null)
                        {
                            execPath = targetApp.GetBackupFolderName();
                        }
                        else
                        {
                            execPath = info.Target.GetTargetApp().ToString();
                        }
                        break;
                    case "[PATCH_TARGET_NAME]":
                        execPath = info.Target.GetTargetApp().ToString();
                        break;
                    case "[PATCH_TARGET_VERSION]":
                        // Version.ToString prints only the components that are defined, for
                        // example 1.2 or 1.2.3.4.
                        execPath = info.Target.GetVersion().ToString();
                        break;
                    case "[PATCH_RELEASE_TYPE]":
                        execPath = info.Release.ToString();
                        break;
                    case "[PATCH_GUID]":
                        // Guid.ToString gives the hyphenated 32-digit form without braces, and
                        // upper-casing it keeps the folder name in one consistent case.
                        execPath = info.GUID.ToString().ToUpper();
                        break;
                    case "[SYSTEM]":
                        execPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        break;
                    default:
                        // if you require patchInfo value outside this method,
                        // you can call directly PatchInfoData.MainPatchInfoData 
                        break;
                }
            }
            return execPath;
        }

        /// <summary>
        /// Example: original "C:\\Data\\[PATCH_GUID]\\x.xml" gives pre "C:\\Data" and post "x.xml".
        /// Separators next to the token are trimmed so that Path.Combine can rejoin the parts. When
        /// the token is absent, it returns false and both parts are empty.
        /// </summary>
        private static bool SplitPath(string original, string pathDef, out string pre, out string post)
        {
            pre = string.Empty;
            post = string.Empty;

            int index = original.IndexOf(pathDef);
            if (0 <= index)
            {
                char[] charArray = { '\\', Path.DirectorySeparatorChar };
                pre = original.Substring(0, index);
                int postIndex = pre.Length + pathDef.Length;
                post = original.Substring(postIndex, (original.Length - postIndex));

                pre = pre.TrimEnd(charArray);
                post = post.TrimStart(charArray);

                return true;
            }
            return false;
        }
    }
}
