using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

using Minoza.SOLLATRA.PatchInstaller.Utility;

namespace Minoza.SOLLATRA.PatchInstaller.Data
{
    /// <summary>
    /// パッチXMLのファイル指定(Path属性とFileName属性)を保持する
    /// </summary>
    class PatchFileInfo
    {
        /// <summary>
        /// The [TOKENS] are expanded when Path is first read, not when the file is named, and the
        /// result is kept: a step is undone on the folder it ran on, even after
        /// PatchInfoData.MainPatchInfoData has changed.
        /// </summary>
        private ExpandPath _path;
        private string _fileName;

        internal PatchFileInfo(string rawPath, string fileName)
        {
            this.RawPath = rawPath;
            this._fileName = fileName;
        }

        internal PatchFileInfo(XmlNode node)
        {
            Dictionary<string, string> attributes = XmlUtil.GetAttributeDictionary(node);
            this.RawPath = XmlUtil.GetParsedValue(attributes, @"Path", String.Empty);
            this._fileName = XmlUtil.GetParsedValue(attributes, @"FileName", String.Empty);
        }

        internal string RawPath
        {
            get { return this._path.RawPathString; }
            set { this._path = new ExpandPath(value); }
        }

        internal string Path
        {
            get { return this._path.GetExpandPath(); }
        }

        internal string FileName
        {
            get { return this._fileName; }
            set { this._fileName = value; }
        }

        internal string FullPath
        {
            get { return System.IO.Path.Combine(this.Path, this._fileName); }
        }

        internal bool Exists()
        {
            return File.Exists(this.FullPath);
        }

        /// <summary>
        /// 一時ファイルを作成します。
        /// </summary>
        internal static PatchFileInfo GetTempFile()
        {
            string tempFile = System.IO.Path.GetTempFileName();
            return new PatchFileInfo(System.IO.Path.GetDirectoryName(tempFile), System.IO.Path.GetFileName(tempFile));
        }
    }
}
