/*
 * Reads the patch description from an XML document. The children of SOLLATRAPatch/PatchInfo,
 * looked up by name, fill a PatchInfoData. The children of its Target element fill a separate
 * PatchTarget. The constructor only keeps the document, so nothing is read until Parse runs.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Utility;


namespace Minoza.SOLLATRA.PatchInstaller.Parser
{
    /// <summary>
    /// SOLLATRAPatch/PatchInfo をパースしてPatchInfoDataを生成する
    /// </summary>
    class PatchInfoParser
    {
        private XmlDocument xmlDoc;

        internal PatchInfoParser(XmlDocument doc)
        {
            xmlDoc = doc;
        }

        /// <summary>
        /// Throws when the document, PatchInfo or its Target is missing; the values themselves go
        /// through the setters, which fall back to defaults.
        /// </summary>
        internal PatchInfoData Parse()
        {
            if (this.xmlDoc == null)
            {
                throw new Exception("PatchInfo.xml could not be read.");
            }
            XmlNode infoNode = this.xmlDoc.SelectSingleNode("SOLLATRAPatch/PatchInfo");
            // The null guard lets a missing PatchInfo and a missing Target end in the same
            // exception.
            XmlNode targetNode = (infoNode == null) ? null : infoNode.SelectSingleNode("Target");
            if (targetNode == null)
            {
                throw new Exception("PatchInfo.xml has no SOLLATRAPatch/PatchInfo/Target.");
            }

            // Each name that is missing falls back to the String.Empty passed in as the default.
            Dictionary<string, string> info = XmlUtil.GetChildNodesDictionary(infoNode);
            PatchInfoData data = new PatchInfoData();
            data.Title = XmlUtil.GetParsedValue(info, @"Title", String.Empty);
            data.GUIDStr = XmlUtil.GetParsedValue(info, @"GUID", String.Empty);
            data.ReleaseStr = XmlUtil.GetParsedValue(info, @"Release", String.Empty);
            data.RevisionStr = XmlUtil.GetParsedValue(info, @"Revision", String.Empty);
            data.VersionStr = XmlUtil.GetParsedValue(info, @"Version", String.Empty);
            data.DispInfo = XmlUtil.GetParsedValue(info, @"DispInfo", String.Empty);

            // Target is read on its own, so Target/Version is the required application version,
            // separate from the patch's Version above.
            Dictionary<string, string> target = XmlUtil.GetChildNodesDictionary(targetNode);
            data.Target = new PatchTarget();
            data.Target.TargetAppStr = XmlUtil.GetParsedValue(target, @"TargetApp", String.Empty);
            data.Target.VersionStr = XmlUtil.GetParsedValue(target, @"Version", String.Empty);
            data.Target.CompareOperationStr = XmlUtil.GetParsedValue(target, @"CompareOperation", String.Empty);

            return data;
        }
    }
}
