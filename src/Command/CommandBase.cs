/*
 * Base for patch commands. Each command holds a task list plus two conditions, and Execute, Commit
 * and Rollback forward to that list. Subclass builders fill the protected fields after
 * construction. ParseFileInfo turns a patch XML node into the Source, Target and Backup file infos
 * the builders use.
 */
using System;
using System.Xml;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Data;
using Minoza.SOLLATRA.PatchInstaller.Command.Conditions;


namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    // 基底クラス
    // Command pattern
    
    class CommandBase : ICommand
    {

        protected ExecutableList _command = new ExecutableList();

        protected ICondition _essentialCondition = new ConditionAlwaysTrue();             // 作業する前提としてのチェック
        protected ICondition _precondition = new ConditionAlwaysTrue();


        protected CommandBase()
        {
        }

        public bool Execute()
        {
            // A false essential condition gives false. A false precondition skips the tasks but
            // gives true, so a missing optional file does not fail the patch. Only when both
            // conditions hold does the task list's result count.
            return (_essentialCondition.Check() && ((!_precondition.Check()) || _command.Execute()));
        }

        public bool Commit()
        {
            return _command.Commit();       // 結果をコミット(バックアップ削除など)
        }

        public bool Rollback()
        {
            return _command.Rollback();     // 結果をロールバックする
        }




        protected static ParamFilesInfo ParseFileInfo(XmlNode node)
        {
            if (node == null)
            {
                return new ParamFilesInfo(null, null, null);
            }
            PatchFileInfo sourceFileInfo = null;
            PatchFileInfo targetFileInfo = null;
            PatchFileInfo backupFileInfo = null;

            XmlNodeList nodes = node.ChildNodes;
            // Children other than Source, Target and Backup are ignored. A missing one stays null,
            // and a repeated one keeps its last occurrence.
            foreach (XmlNode xmlNode in nodes)
            {
                if (xmlNode.Name.Equals("Source"))
                {
                    sourceFileInfo = new PatchFileInfo(xmlNode);
                }
                else if (xmlNode.Name.Equals("Target"))
                {
                    targetFileInfo = new PatchFileInfo(xmlNode);
                }
                else if (xmlNode.Name.Equals("Backup"))
                {
                    backupFileInfo = new PatchFileInfo(xmlNode);
                }
            }

            return new ParamFilesInfo(sourceFileInfo, targetFileInfo, backupFileInfo);

        }

    }
}
