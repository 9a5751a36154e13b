/*
 * Turns one Patch node into a command. The Command attribute is parsed as a PatchCommand name, and
 * the class with that name gets the exec mode and the node from its Build. Text that does not
 * parse becomes Unknown and gives null. ToEnableOAT reuses CommandCreateRegistry, but only when
 * the options have OATMode set.
 */
using System;
using System.Xml;
using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Options;
using Minoza.SOLLATRA.PatchInstaller.Utility;


namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    /// <summary>
    /// Patch要素のCommand属性からコマンドを生成する
    /// </summary>
    static class CommandBuilder
    {
        /// <summary>
        /// An unknown command name gives null, which the parser skips.
        /// </summary>
        internal static ICommand BuildCommand(ExecMode mode, XmlNode node, PatchOptions option)
        {
            // A node without a Command attribute yields String.Empty here, which TryParse rejects,
            // so it ends as Unknown.
            string name = XmlUtil.GetParsedValue(XmlUtil.GetAttributeDictionary(node), @"Command", String.Empty);
            PatchCommand command;
            // The parse is case-sensitive, so "replace" does not match Replace. A numeric string
            // such as "99" parses even when no member has that value, and it then reaches the
            // default branch.
            if (!Enum.TryParse<PatchCommand>(name, out command))
            {
                command = PatchCommand.Unknown;
            }

            switch (command)
            {
                case PatchCommand.Replace:
                    return CommandReplace.Build(mode, node);
                case PatchCommand.Add:
                    return CommandAdd.Build(mode, node);
                case PatchCommand.Remove:
                    return CommandRemove.Build(mode, node);
                case PatchCommand.Restore:
                    return CommandRestore.Build(mode, node);
                case PatchCommand.Overwrite:
                    return CommandOverwrite.Build(mode, node);
                case PatchCommand.ReplaceCOM:
                    return CommandReplaceCOM.Build(mode, node);
                case PatchCommand.CreateRegistry:
                    return CommandCreateRegistry.Build(mode, node);
                // With null options this case behaves like an unknown name.
                case PatchCommand.ToEnableOAT:
                    // OAT向けのレジストリは /o 指定時のみ
                    if (option != null && option.OATMode)
                    {
                        return CommandCreateRegistry.Build(mode, node);
                    }
                    return null;
                default:
                    return null;
            }
        }
    }
}
