/*
 * Finds an ODMS patch executable under the shared application-data folder, checks it against the
 * requested version and patch number, and then launches it silently. IsValid builds the expected
 * file path, reads a TITLE text resource from the file through getTitleString, and parses that
 * text with isValidPatch to get the product version and patch number. Only when every check passes
 * is the path stored in _patchFullPath, the one piece of state the singleton carries between
 * calls. Execute reads that stored path, so IsValid must succeed first, and a later failing
 * IsValid leaves any earlier stored path in place.
 */
using System;
using System.Linq;
using System.IO;

using Minoza.SOLLATRA.PatchInstaller.Common;
using Minoza.SOLLATRA.PatchInstaller.Utility;
using System.Runtime.InteropServices;

namespace Minoza.SOLLATRA.PatchInstaller.SOLLATRAApp
{
    /// <summary>
    /// The class for ODMS-patch.
    /// </summary>
    internal class AppODMSPatch
    {
        /// <summary>
        /// The variable for the single instance.
        /// </summary>
        private static readonly AppODMSPatch _singleInstance = new AppODMSPatch();

        /// <summary>
        /// Get the single instance.
        /// </summary>
        /// <returns>The instance of the class.</returns>
        internal static AppODMSPatch GetInstance()
        {
            // The static initialiser creates the instance once, so a path stored by IsValid stays
            // in place for every later caller.
            return _singleInstance;
        }

        /// <summary>
        /// The variable of the patch file name.
        /// </summary>
        private string _patchFullPath = String.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        private AppODMSPatch()
        {
        }

        #region Patch is copied in AppDetectorPatch.cs
        /// <summary>
        /// Check whether the patch to be installed is valid or not.
        /// </summary>
        /// <param name="version">The patch version of the path file.</param>
        /// <param name="patchNumber">The patch number of the patch file.</param>
        /// <returns>True (Valid) or False (Invalid)</returns>
        internal bool IsValid(string version, int patchNumber)
        {
            string patchPath = GetPatchPath(version);
            // The version's dots are dropped and the number is padded to four digits, so version
            // "6.3" with patch 12 gives "R63Patch0012.EXE" inside the "6.3" folder.
            patchPath = Path.Combine(patchPath, String.Format("R{0}Patch{1:d4}.EXE", version.Replace(".", null), patchNumber));
            if (File.Exists(patchPath) == false)
            {
                LogHelper.outErrorLog(String.Format("Patch is not found.[{0}]", patchPath));
                return false;
            }

            string titleString = getTitleString(patchPath);
            if (String.IsNullOrEmpty(titleString))
            {
                LogHelper.outErrorLog("Patch does not have title string.");
                return false;
            }

            int patchNumberTarget = 0;
            // The patch number compared below comes from the resource text, not the file name, so
            // a renamed file whose embedded number differs is rejected.
            if (isValidPatch(titleString, out patchNumberTarget) == false)
            {
                return false;
            }

            if (patchNumber != patchNumberTarget)
            {
                LogHelper.outErrorLog("Patch number is not the same.");
                return false;
            }

            // Only a fully checked path is kept; Execute refuses to run while this is still
            // empty.
            _patchFullPath = patchPath;
            return true;
        }
        #endregion

        #region Patch is copied in AppDetectorPatch.cs
        /// <summary>
        /// Get the string of title from the resource of the patch file.
        /// </summary>
        /// <param name="patchFullPath">The full path of the patch file.</param>
        /// <returns>The title string of the patch file.</returns>
        private string getTitleString(string patchFullPath)
        {
            string titleString = String.Empty;
            // Status records the step that failed: 4 loading the file, 3 finding the resource, 2
            // loading it, 1 locking it, 5 an exception.
            int status = 0;
            try
            {
                // Mapping the file as a data file lets its resources be read without running or
                // initialising its code.
                const int LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
                // FindResource accepts an integer type id written as "#" followed by the number,
                // which is how RT_RCDATA is passed below.
                const int RT_RCDATA = 10;

                IntPtr pTitleString = IntPtr.Zero;
                IntPtr loadResource = IntPtr.Zero;
                IntPtr findResource = IntPtr.Zero;

                IntPtr hInst = LoadLibraryEx(patchFullPath, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
                if (hInst != IntPtr.Zero)
                {
                    findResource = FindResource(hInst, "TITLE", "#" + RT_RCDATA);
                    if (findResource != IntPtr.Zero)
                    {
                        loadResource = LoadResource(hInst, findResource);
                        if (loadResource != IntPtr.Zero)
                        {
                            pTitleString = LockResource(loadResource);
                            if (pTitleString != IntPtr.Zero)
                            {
                                // Reads bytes up to the first zero byte and converts them as ANSI
                                // text, so the resource is expected to be null-terminated.
                                titleString = Marshal.PtrToStringAnsi(pTitleString);
                            }
                            else
                            {
                                status = 1;
                            }
                            FreeResource(loadResource);
                        }
                        else
                        {
                            status = 2;
                        }
                    }
                    else
                    {
                        status = 3;
                    }
                    // Runs after the resource has been read, and titleString already holds a
                    // managed copy of the text.
                    FreeLibrary(hInst);
                }
                else
                {
                    status = 4;
                }
            }
            catch (Exception ex)
            {
                // An exception overwrites any earlier status with 5.
                status = 5;
                string message = String.Format("{0}, status=[{1}]", ex.Message, status);
                LogHelper.outErrorLog(ex, message);
            }

            // An empty result is logged with its status, where status 0 means the resource was
            // read but its text was empty.
            if (String.IsNullOrEmpty(titleString))
            {
                string message = String.Format("status=[{0}]", status);
                LogHelper.outErrorLog(message);
            }

            return titleString;
        }

        [DllImport("kernel32")]
        private static extern int FreeLibrary(IntPtr hLibModule);

        [DllImport("kernel32")]
        private static extern IntPtr LoadResource(IntPtr hInstance, IntPtr hResInfo);

        [DllImport("kernel32")]
        private static extern IntPtr LockResource(IntPtr hResData);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        private static extern IntPtr FindResource(IntPtr hInstance, [MarshalAs(UnmanagedType.LPTStr)]string lpName, [MarshalAs(UnmanagedType.LPTStr)]string lpType);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPTStr)]string lpLibFileName, IntPtr hFile, int dwFlags);

        [DllImport("kernel32")]
        private static extern int FreeResource(IntPtr hResData);
        #endregion

        #region Patch is copied in AppDetectorPatch.cs (not using trial version)
        /// <summary>
        /// Check whether the patch is valid or not.
        /// </summary>
        /// <param name="patchString">The title string of the patch.</param>
        /// <param name="patchNumber">The patch number of the patch.</param>
        /// <returns>True (Valid) or False (Invalid) </returns>
        private bool isValidPatch(String patchString, out int patchNumber)
        {
            patchNumber = 0;

            // LastIndexOf takes the final bracket pair, so a title such as "Patch (beta)
            // (ODMS-6.2.3-15)" is parsed from "ODMS-6.2.3-15".
            int startIndex = patchString.LastIndexOf('(');
            int endIndex = patchString.LastIndexOf(')');
            if (startIndex == -1 || endIndex == -1)
            {
                LogHelper.outErrorLog("isValidPatch: Bracket is not found.");
                return false;
            }
            
            bool isValid = false;

            try
            {
                startIndex++;
                // If ')' comes before '(' the length is negative and Substring throws, and the
                // catch below turns that into a false result.
                string buf = patchString.Substring(startIndex, endIndex - startIndex);
                string[] arypatch = buf.Split('-');
                if (arypatch.Length == 3)
                {
                    int major = 0, minor = 0, release = 0;
                    if (arypatch[0] == "ODMS")
                    {
                        string[] aryNo = arypatch[1].Split('.');
                        if (aryNo.Length == 3)
                        {
                            major = int.Parse(aryNo[0]);
                            minor = int.Parse(aryNo[1]);
                            release = int.Parse(aryNo[2]);
                            // Accepts version 6.2.2 or later: 6.2.3 passes by the first clause,
                            // 6.4.0 by the second, 7.0.0 by the third, while 6.2.1 and 5.9.9 fail.
                            if (major == 6 && minor == 2 && release >= 2 ||
                                major == 6 && minor >= 3 || major >= 7)
                            {
                                // A non-numeric patch part throws here, leaving isValid false and
                                // patchNumber at 0.
                                patchNumber = int.Parse(arypatch[2]);
                                isValid = true;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.outErrorLog(ex, "isValidPatch catch an exception");
            }

            LogHelper.outInfoLog(String.Format("isValidPatch returns [{0}].", isValid.ToString()));
            return isValid;
        }
        #endregion

        #region Patch is copied in AppDetectorPatch.cs
        /// <summary>
        /// Get the patch file with full path.
        /// </summary>
        /// <returns>The patch file with full path.</returns>
        private string GetPatchPath(string patchVersion)
        {
            // Produces CommonApplicationData\Minoza\Patch\ODMS\<patchVersion>, with the version
            // string used as a folder name as given, dots included.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minoza", "Patch", "ODMS", patchVersion);
        }
        #endregion

        /// <summary>
        /// Install a patch silently.
        /// </summary>
        /// <returns>True (Succeed) or False (Failed) </returns>
        internal bool Execute(bool doDM, bool doTM, bool doLogOut)
        {
            // Stops Execute from running before a successful IsValid.
            if (String.IsNullOrEmpty(_patchFullPath))
            {
                return false;
            }

            String startParam = String.Empty;
            // The quote opened here is closed by whichever branch below builds startParam, so the
            // whole installer command forms one quoted /c: argument.
            String subOption = "/c:\"PatchInstaller /q /i";

            if (doLogOut)
            {
                subOption += " /l";
            }

            // doDM takes precedence, so with both doDM and doTM true only /d is added. For
            // example, doLogOut and doTM true with doDM false gives /c:"PatchInstaller /q /i /l
            // /t".
            if (doDM)
            {
                startParam = String.Format("{0} /d\"", subOption);
            }
            else if (doTM)
            {
                startParam = String.Format("{0} /t\"", subOption);
            }
            else
            {
                startParam = String.Format("{0}\"", subOption);
            }

            LogHelper.outInfoLog(String.Format("_patchFullPath is [{0}]:startParam is [{1}].", _patchFullPath, startParam));

            // Returns whatever WindowHelper.StartWindowApp reports for launching the stored patch
            // with these arguments.
            return WindowHelper.StartWindowApp(_patchFullPath, startParam);
        }
    }
}
