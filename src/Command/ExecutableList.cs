using System.Collections.Generic;


namespace Minoza.SOLLATRA.PatchInstaller.Command
{
    /// <summary>
    /// 登録順に実行するコマンドのリスト
    /// </summary>
    class ExecutableList : ICommand
    {
        private List<ICommand> _commands = new List<ICommand>();

        /// <summary>
        /// How many commands Execute started, the failed one included; only these are rolled back.
        /// </summary>
        private int _executed = 0;

        internal void Add(ICommand command)
        {
            _commands.Add(command);
        }

        /// <summary>
        /// Stops at the first command that fails.
        /// </summary>
        public bool Execute()
        {
            _executed = 0;
            foreach (ICommand command in _commands)
            {
                _executed++;
                if (!command.Execute())
                {
                    return false;
                }
            }
            return true;
        }

        public bool Commit()
        {
            bool result = true;
            foreach (ICommand command in _commands)
            {
                result &= command.Commit();
            }
            return result;
        }

        /// <summary>
        /// Undoes the started commands in reverse order; a failed undo does not stop the others.
        /// </summary>
        public bool Rollback()
        {
            bool result = true;
            for (int index = _executed - 1; index >= 0; index--)
            {
                result &= _commands[index].Rollback();
            }
            _executed = 0;
            return result;
        }
    }
}
