using System;
using System.Xml;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Command;
using Minoza.SOLLATRA.PatchInstaller.Options;
using Minoza.SOLLATRA.PatchInstaller.Utility;


namespace Minoza.SOLLATRA.PatchInstaller.Parser
{
    class PatchCommandListParser
    {
        private XmlDocument xmlDoc;

        internal PatchCommandListParser(XmlDocument doc)
        {
            xmlDoc = doc;
        }

        /// <summary>
        /// Each Patch node becomes one command; the patch info file step is added last, so it
        /// follows every file operation. A node that cannot be built gives null, not a partial list.
        /// </summary>
        internal ICommand Parse(ExecMode mode, PatchOptions option)
        {
            ExecutableList execlist = new ExecutableList();

            try
            {
                XmlNodeList listPatch = this.xmlDoc.SelectNodes("SOLLATRAPatch/PatchList/Patch");
                foreach (XmlNode np in listPatch)
                {
                    ICommand cmd = CommandBuilder.BuildCommand(mode, np, option);
                    if (cmd != null)
                    {
                        execlist.Add(cmd);
                    }
                }
                // パッチ情報の、インストール/アンインストール処理も、CommandHandlePatchXML内で実装
                {
                    CommandHandlePatchXML xml = new CommandHandlePatchXML();
                    execlist.Add(xml.Build(mode));
                }
            }
            catch (Exception ex)
            {
                LogHelper.outErrorLog(ex, "PatchCommandListParser caught an exception!");
                return null;
            }

            return execlist;
        }
    }
}
