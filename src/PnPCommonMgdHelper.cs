/*
 * Static helpers check and repair file paths for export, find the installed Excel version in the
 * registry, and confirm a target .xlsx name with the user. CheckFullFileName is the main entry
 * point: it normalises the name, rejects reserved device names through IsReservedNames, and for an
 * existing file asks through ShowReplacingDlg whether to overwrite it or write a numbered copy
 * beside it. OfficeProductVersion reads the native Office key and then the Wow6432Node copy, each
 * through ExcelProductVersion, and returns -1 when neither yields a version. MakeFileNameValid and
 * IsFullNameValid stand apart and share no state with the rest.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Holds no instance state; every method and property here is static.
    /// </summary>
    public class PnPCommonMgdHelper
    {
        #region Common Helpers

        /// <summary>
        /// Compares the whole string, case-insensitively, with the device names and "Error"; no
        /// extension is stripped, so "con" gives true but "CON.xlsx" gives false, which is why
        /// CheckFullFileName strips the extension before calling.
        /// </summary>
        public static bool IsReservedNames(string fileName)
        {
            return ((String.Compare(fileName, "Error", true) == 0) ||
                    (String.Compare(fileName, "CLOCK$", true) == 0) ||
                    (String.Compare(fileName, "AUX", true) == 0) ||
                    (String.Compare(fileName, "CON", true) == 0) ||
                    (String.Compare(fileName, "NUL", true) == 0) ||
                    (String.Compare(fileName, "PRN", true) == 0) ||
                    (String.Compare(fileName, "COM1", true) == 0) ||
                    (String.Compare(fileName, "COM2", true) == 0) ||
                    (String.Compare(fileName, "COM3", true) == 0) ||
                    (String.Compare(fileName, "COM4", true) == 0) ||
                    (String.Compare(fileName, "COM5", true) == 0) ||
                    (String.Compare(fileName, "COM6", true) == 0) ||
                    (String.Compare(fileName, "COM7", true) == 0) ||
                    (String.Compare(fileName, "COM8", true) == 0) ||
                    (String.Compare(fileName, "COM9", true) == 0) ||
                    (String.Compare(fileName, "LPT1", true) == 0) ||
                    (String.Compare(fileName, "LPT2", true) == 0) ||
                    (String.Compare(fileName, "LPT3", true) == 0) ||
                    (String.Compare(fileName, "LPT4", true) == 0) ||
                    (String.Compare(fileName, "LPT5", true) == 0) ||
                    (String.Compare(fileName, "LPT6", true) == 0) ||
                    (String.Compare(fileName, "LPT7", true) == 0) ||
                    (String.Compare(fileName, "LPT8", true) == 0) ||
                    (String.Compare(fileName, "LPT9", true) == 0));
        }
        /// <summary>
        /// Rewrites the path in place: characters from Path.GetInvalidFileNameChars are removed
        /// from the file-name part only, then the name is shortened while the whole path exceeds
        /// 260 characters; the directory part is never changed.
        /// </summary>
        public static void MakeFileNameValid(ref string strFullPath)
        {
            String strDir = String.Empty, strFileName = String.Empty;
            // nIndex starts at -1, so the first search always runs and each later one runs only if
            // nothing was found; the last backslash wins over the last forward slash, and a volume
            // colon is used only when neither appears.
            int nIndex = -1;

            // Get Dir and FileName
            if (nIndex == -1) nIndex = strFullPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if (nIndex == -1) nIndex = strFullPath.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
            if (nIndex == -1) nIndex = strFullPath.IndexOf(System.IO.Path.VolumeSeparatorChar);

            if (nIndex >= 0)
            {
                // The directory keeps its trailing separator, e.g. "C:\out\a?b.csv" splits into
                // "C:\out\" and "a?b.csv", and the loop below turns the name into "ab.csv".
                strDir = strFullPath.Substring(0, nIndex + 1);
                strFileName = strFullPath.Substring(nIndex + 1);
            }
            else
            {
                strDir = String.Empty;
                // With no separator or colon the whole string is treated as the name, and Combine
                // with an empty directory returns the name alone.
                strFileName = strFullPath;
            }

            // Remove Invalid FileName
            while ((nIndex = strFileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars())) >= 0)
                strFileName = strFileName.Remove(nIndex, 1);

            strFullPath = System.IO.Path.Combine(strDir, strFileName);

            // Each pass keeps the last four characters and deletes the one before them, e.g.
            // "report.csv" becomes "repor.csv"; the loop stops once the name is shorter than five
            // characters, even if the path is still too long.
            while (strFullPath.Length > 260 && strFileName.Length >= 5)
            {
                strFileName = strFileName.Remove(strFileName.Length - 5, 1);
                // The directory is taken from the current full path on each pass, so only the name
                // shrinks.
                strFullPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strFullPath), strFileName);
            }
        }
        /// <summary>
        /// Returns false for an empty name, a name over 260 characters, or any name that Path or
        /// FileInfo reject by throwing; strFullName must not be null. A non-empty directory part
        /// must hold no invalid path characters and must not be a bare root without a backslash,
        /// and the full name must then contain no square brackets.
        /// </summary>
        public static bool IsFullNameValid(string strFullName)
        {
            if (strFullName.Length == 0) return false;
            if (strFullName.Length > 260) return false;

            string strDir;
            // For a root such as "C:\" GetDirectoryName returns null, so the Trim call throws and
            // the catch returns false.
            try
            {
                // We split the name into two parts and link them with the validation method below 
                strDir = System.IO.Path.GetDirectoryName(strFullName).Trim();
                FileInfo fi = new FileInfo(System.IO.Path.GetFileName(strFullName).Trim());
                // nothing to do, just check if file is valid
            }
            catch
            {
                return false;
            }

            // Now we need to call some validation fucntion on the strDir to avoid 
            // directories such as this: c:/[a/share] or c:/[server/share] etc
            if (!String.IsNullOrEmpty(strDir))
            {
                // Example: "C:a.xlsx" gives the directory "C:", which equals its own root and has
                // no backslash, so it fails; "C:\" and UNC roots starting with "\" pass.
                if ((String.Compare(System.IO.Path.GetPathRoot(strDir), strDir) == 0) && !strDir.EndsWith("\\")
                    && !strDir.StartsWith("\\"))
                    return false;
                char[] strInvalidChars = Path.GetInvalidPathChars();

                // Brackets are tested only when a directory part exists, so a bare "a[1].xlsx"
                // falls through to the final true.
                if (strDir.IndexOfAny(strInvalidChars) >= 0) return false;
                else if ((strFullName.Contains("[")) || strFullName.Contains("]")) return false;
                else return true;
            }

            return true;
        }

        #endregion
        #region Excel Helpers

        /// <summary>
        /// Visits each version subkey of the given Office key; a subkey counts only when its
        /// Excel\InstallRoot "Path" value with "EXCEL.EXE" appended names an existing file, so that
        /// value must end in a separator. For such a subkey the result is set to 12.0, then raised
        /// to the major.minor of Common\ProductVersion\LastProduct when that is higher. Any
        /// exception is swallowed and the value reached so far is returned; -1 means no Excel was
        /// found.
        /// </summary>
        internal static decimal ExcelProductVersion(RegistryKey rk)
        {
            RegistryKey officeVersionRoot, officeProductRoot, officeInstallRoot;

            decimal excelVersion = -1.0M;

            try
            {
                string[] keys = rk.GetSubKeyNames();
                for (int i = 0; i < rk.SubKeyCount; i++)
                {
                    if ((officeVersionRoot = rk.OpenSubKey(keys[i])) != null)
                    {
                        if ((officeProductRoot = officeVersionRoot.OpenSubKey("Excel")) != null)
                        {
                            if ((officeInstallRoot = officeProductRoot.OpenSubKey("InstallRoot")) != null)
                            {
                                if (File.Exists((string)officeInstallRoot.GetValue("Path") + "EXCEL.EXE"))
                                {
                                    excelVersion = 12.0M;
                                    if ((officeProductRoot = officeVersionRoot.OpenSubKey("Common")) != null)
                                    {
                                        if ((officeInstallRoot = officeProductRoot.OpenSubKey("ProductVersion")) != null)
                                        {
                                            string strVer = (string)officeInstallRoot.GetValue("LastProduct") ?? string.Empty;
                                            // get "major" ver from string such as 12.0.6219.3730 by trimming the string at the 2nd appearance of the "."
                                            int dotIndex = strVer.IndexOf('.');
                                            // Trace: "12.0.6219.3730" has dots at 2 and 4, so
                                            // "12.0" is parsed; "16.0" or "16" has no second dot,
                                            // dotIndex ends at -1 and the whole string is parsed.
                                            // InvariantCulture keeps '.' as the decimal point in
                                            // any user locale, and a non-numeric value makes Parse
                                            // throw into the catch.
                                            dotIndex = strVer.IndexOf('.', dotIndex+1);
                                            decimal installedVersion = string.IsNullOrEmpty(strVer) ? excelVersion : Decimal.Parse(dotIndex < 0 ? strVer : strVer.Substring(0, dotIndex), CultureInfo.InvariantCulture);
                                            // Only a higher reading replaces the 12.0 set above,
                                            // so a lower LastProduct leaves it as is.
                                            if (installedVersion > excelVersion) excelVersion = installedVersion;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return excelVersion;
        }
        /// <summary>
        /// HKLM\Software\Microsoft\Office is read first, and only if that gives a negative result
        /// is the Wow6432Node copy read, where 32-bit software registers on 64-bit Windows. Returns
        /// -1 when neither holds Excel or the registry cannot be read.
        /// </summary>
        public static decimal OfficeProductVersion
        {
            get
            {
                decimal productVer = -1.0M;
                try
                {
                    // A missing Software key leaves rkRoot null; the next call then throws into
                    // the catch and -1 is returned.
                    RegistryKey rkRoot = Registry.LocalMachine.OpenSubKey("Software");

                    RegistryKey office = rkRoot.OpenSubKey("Microsoft");
                    if (office != null)
                    {
                        office = office.OpenSubKey("Office");
                        if (office != null)
                            productVer = ExcelProductVersion(office);
                    }

                    if (productVer < 0.0M)
                    {
                        office = rkRoot.OpenSubKey("Wow6432Node");
                        if (office != null)
                        {
                            office = office.OpenSubKey("Microsoft");
                            if (office != null)
                            {
                                office = office.OpenSubKey("Office");
                                if (office != null)
                                    productVer = ExcelProductVersion(office);
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }
                return productVer;
            }
        }

        #endregion

        /// <summary>
        /// Codes that ShowReplacingDlg returns as int; eCancel has the numeric value of
        /// DialogResult.Cancel.
        /// </summary>
        public enum ReplacingDialogReturnValue : int
        {
            eReplace = 1001,
            eNotReplace = 1002,
            eKeep = 1003,
            eCancel = (int)DialogResult.Cancel//2
        };
        /// <summary>
        /// Before asking, finds the first free sibling name by adding " (n)" from n = 2 upward:
        /// "C:\out\Report.xlsx" becomes "C:\out\Report (2).xlsx", or "Report (3).xlsx" if that one
        /// exists too. newFullFileName is set whatever the answer. Yes maps to eReplace, No to
        /// eKeep (write to the new name), and Cancel or closing the box to eCancel.
        /// </summary>
        public static int ShowReplacingDlg(string fileName, out string newFullFileName)
        {
            string newFileName = String.Empty;
            DialogResult rtn;

            int nTry = 2;
            while (true)
            {
                newFileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
                newFileName = newFileName + " (" + nTry.ToString() + ")" + System.IO.Path.GetExtension(fileName);
                newFullFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), newFileName);
                if (!File.Exists(newFullFileName))
                    break;
                nTry++;
            }

            rtn = MessageBox.Show(fileName + PnPCommonMgdRes.IDS_REPLACE_FILE,
                PnPCommonMgdRes.IDS_REPLACE_FILE_TITLE, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

            // Replace
            if (rtn == DialogResult.Yes) return (int)ReplacingDialogReturnValue.eReplace;
            // Keep
            if (rtn == DialogResult.No) return (int)ReplacingDialogReturnValue.eKeep; // newFullFileName
            return (int)ReplacingDialogReturnValue.eCancel;
        }
        /// <summary>
        /// eCancel comes only from the replace prompt; eError covers every failed check, some of
        /// them with a warning box and some without.
        /// </summary>
        public enum CheckFileResult : int
        {
            eOk = 10001,
            eError = 10002,
            eCancel = 10003,
        }
        /// <summary>
        /// Turns a user-entered path into the final .xlsx target. An empty directory defaults to My
        /// Documents; a missing directory, an invalid or reserved name, or an unwritable existing
        /// file shows a warning and returns eError. strFullName is overwritten with the rebuilt
        /// path before the length and existing-file checks, so it can differ from the input even
        /// when eError or eCancel follows.
        /// </summary>
        public static CheckFileResult CheckFullFileName(ref string strFullName)
        {
            if (strFullName.Length == 0) return CheckFileResult.eError;
            string strDir = System.IO.Path.GetDirectoryName(strFullName);
            // GetDirectoryName returns null for a root such as "C:\", so a path with no file name
            // is rejected here without a message.
            if (strDir == null) return CheckFileResult.eError;
            strDir = strDir.Trim();
            string strFileName = System.IO.Path.GetFileName(strFullName);
            if (strFileName == null) return CheckFileResult.eError;
            strFileName = strFileName.Trim();
            // Use MyDocuments instead
            if (String.IsNullOrEmpty(strDir))
            {
                // A bare name such as "report" is placed in the user's My Documents folder.
                strDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            }

            if (!System.IO.Directory.Exists(strDir))
            {
                MessageBox.Show(PnPCommonMgdRes.IDS_ENTER_VALID_DIR, PnPCommonMgdRes.IDS_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return CheckFileResult.eError;
            }
            try
            {
                // FileInfo is used only to read the extension and to throw on an unusable name.
                // Any name not already ending in .xlsx, in any case, gets it appended: "data"
                // becomes "data.xlsx" and "data.csv" becomes "data.csv.xlsx".
                FileInfo fi = new FileInfo(strFileName);
                if (String.Compare(fi.Extension, ".xlsx", true) != 0) // Need to handle Excel xlsx File
                    strFileName += ".xlsx";
            }
            catch
            {
                MessageBox.Show(PnPCommonMgdRes.IDS_ENTER_VALID_FILENAME, PnPCommonMgdRes.IDS_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return CheckFileResult.eError;
            }

            // The extension is removed first because IsReservedNames matches whole names, so
            // "nul.xlsx" is caught as "nul".
            if (strFileName != null && IsReservedNames(System.IO.Path.GetFileNameWithoutExtension(strFileName)))
            {
                MessageBox.Show(string.Format(PnPCommonMgdRes.IDS_EXPORT_REPORT_RESERVED, strFileName),
                                PnPCommonMgdRes.IDS_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return CheckFileResult.eError;
            }

            string root = System.IO.Path.GetPathRoot(strDir);
            // A drive root like "C:\" already ends with a separator, so the name is appended
            // directly; other folders, and UNC roots starting with "\", get one added, e.g.
            // "C:\out" and "a.xlsx" give "C:\out\a.xlsx".
            if (String.Compare(root, strDir) == 0 && !root.StartsWith("\\"))
                strFullName = strDir + strFileName;
            else
                strFullName = strDir + "\\" + strFileName;

            // Paths over 218 characters are rejected with no message box, a tighter limit than the
            // 260 used by the helpers above.
            if (strFullName.Length > 218)
                return CheckFileResult.eError;

            if (System.IO.File.Exists(strFullName))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(strFullName);
                try
                {
                    // Opening for write and closing at once tests that the existing file can be
                    // written; a read-only or locked file throws, and the catch shows the
                    // read-only warning.
                    using (fi.OpenWrite())
                    { }
                }
                catch
                {
                    MessageBox.Show(PnPCommonMgdRes.IDS_READ_ONLY, PnPCommonMgdRes.IDS_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return CheckFileResult.eError;
                }

                if (fi.Extension != ".csv")
                {
                    String newFileName = String.Empty;
                    // The numbered name from the dialog is used only for eKeep; for eReplace
                    // strFullName keeps pointing at the existing file.
                    int nRtn = ShowReplacingDlg(strFullName, out newFileName);
                    // Replace
                    if (Convert.ToInt32(ReplacingDialogReturnValue.eReplace) == nRtn) return CheckFileResult.eOk;
                    // Keep
                    if (Convert.ToInt32(ReplacingDialogReturnValue.eKeep) == nRtn)
                    {
                        strFullName = newFileName;
                        return CheckFileResult.eOk;
                    }
                    // Cancel
                    return CheckFileResult.eCancel;
                }
            }

            return CheckFileResult.eOk;
        }

        /// <summary>
        /// Reads the sheet list of the workbook at excelFile through ExcelUtils and tests it for
        /// sheetName.
        /// </summary>
        public static bool ExcelContains(string excelFile, string sheetName)
        {
            return ExcelUtils.HasSheet(ExcelUtils.GetSheets(excelFile),sheetName);
        }
        /// <summary>
        /// Joins the tag and owner id with an underscore, e.g. ("N1", 42) gives "N1_42"; a null tag
        /// gives "_42".
        /// </summary>
        public static string BuildNozzleTag(string nozzleTag, long ownerRid)
        {
            return nozzleTag + "_" + ownerRid.ToString();
        }
    }


}
