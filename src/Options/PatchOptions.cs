/*
 * Turns command-line arguments into a set of read-only switches and a patch number. Parse
 * normalises each argument by trimming it, stripping a leading dash and then a leading slash, and
 * lower-casing it. It then matches the result against fixed names and ignores arguments that match
 * none. The private setters mean only Parse assigns values.
 */
using System;


namespace Minoza.SOLLATRA.PatchInstaller.Options
{
    class PatchOptions
    {
        internal static PatchOptions Parse(string[] args)
        {
            PatchOptions options = new PatchOptions();
            // Null or empty args leave every switch false and PatchNumber at 0.
            if (args != null && 0 < args.Length)
            {
                foreach (string arg in args)
                {
                    string opt = RemovePrefix(arg);
                    opt = opt.ToLower();

                    // Matching is exact after normalisation, so "/Q", "-q" and "q" all set Silent,
                    // while "/quiet" sets nothing.
                    if (opt.Equals(@"q"))
                    {
                        options.Silent = true;
                    }
                    else if (opt.Equals(@"i"))
                    {
                        options.SpecifiedInstall = true;
                    }
                    else if (opt.Equals(@"u"))
                    {
                        options.SpecifiedUninstall = true;
                    }
                    else if (opt.Equals(@"test"))
                    {
                        options.TestMode = true;
                    }
                    else if (opt.Equals(@"d"))
                    {
                        options.ExecuteDM = true;
                    }
                    else if (opt.Equals(@"t"))
                    {
                        options.ExecuteTM = true;
                    }
                    else if (opt.Equals(@"l"))
                    {
                        options.OutputLog = true;
                    }
                    else if (opt.Equals(@"o"))
                    {
                        options.OATMode = true;
                    }
                    else if( 5 == opt.Length && opt[0] == 'n' )
                    {
                        string number = opt.Substring( 1 );
                        int val;
                        // int.TryParse accepts a leading sign, so "n-123" sets -123.
                        if ( int.TryParse( number, out val ) )
                        {
                            options.PatchNumber = val;
                        }
                    }
                }
            }
            return options;
        }

        private static string RemovePrefix(string arg)
        {
            string str = arg.Trim();

            // The dash is removed before the slash, so "-/i" reduces to "i", but "/-i" leaves
            // "-i", which matches no option.
            if (0 < str.Length && str[0] == '-')
            {
                str = str.Substring(1);
            }

            if (0 < str.Length && str[0] == '/')
            {
                str = str.Substring(1);
            }

            return str;
        }

        internal PatchOptions()
        {
        }

        private bool _silent;
        internal bool Silent
        {
            get { return _silent; }
            private set { _silent = value; }
        }

        private bool _specifiedInstall;
        internal bool SpecifiedInstall
        {
            get { return _specifiedInstall; }
            private set { _specifiedInstall = value; }
        }

        private bool _specifiedUninstall;
        internal bool SpecifiedUninstall
        {
            get { return _specifiedUninstall; }
            private set { _specifiedUninstall = value; }
        }

        private bool _test;
        internal bool TestMode
        {
            get { return _test; }
            private set { _test = value; }
        }

        private bool _executeDM;
        internal bool ExecuteDM
        {
            get { return _executeDM; }
            private set { _executeDM = value; }
        }

        private bool _executeTM;
        internal bool ExecuteTM
        {
            get { return _executeTM; }
            private set { _executeTM = value; }
        }

        /// <summary>
        /// Zero unless an n-argument with a parsable four-character number was given.
        /// </summary>
        private int _patchNumber;
        internal int PatchNumber
        {
            get { return _patchNumber; }
            private set { _patchNumber = value; }
        }

        private bool _outputLog;
        internal bool OutputLog
        {
            get { return _outputLog; }
            private set { _outputLog = value; }
        }

        private bool _oatMode;
        internal bool OATMode
        {
            get { return _oatMode; }
            private set { _oatMode = value; }
        }

    }
}
