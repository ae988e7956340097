namespace Autodesk.ProcessPower.Common
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [CompilerGenerated, DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class PnPCommonMgdRes
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal PnPCommonMgdRes()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string IDS_ENTER_VALID_DIR
        {
            get
            {
                return ResourceManager.GetString("IDS_ENTER_VALID_DIR", resourceCulture);
            }
        }

        internal static string IDS_ENTER_VALID_FILENAME
        {
            get
            {
                return ResourceManager.GetString("IDS_ENTER_VALID_FILENAME", resourceCulture);
            }
        }

        internal static string IDS_EXPORT_ERROR
        {
            get
            {
                return ResourceManager.GetString("IDS_EXPORT_ERROR", resourceCulture);
            }
        }

        internal static string IDS_EXPORT_REPORT_RESERVED
        {
            get
            {
                return ResourceManager.GetString("IDS_EXPORT_REPORT_RESERVED", resourceCulture);
            }
        }

        internal static string IDS_KiloByte
        {
            get
            {
                return ResourceManager.GetString("IDS_KiloByte", resourceCulture);
            }
        }

        internal static string IDS_READ_ONLY
        {
            get
            {
                return ResourceManager.GetString("IDS_READ_ONLY", resourceCulture);
            }
        }

        internal static string IDS_REPLACE_FILE
        {
            get
            {
                return ResourceManager.GetString("IDS_REPLACE_FILE", resourceCulture);
            }
        }

        internal static string IDS_REPLACE_FILE_TITLE
        {
            get
            {
                return ResourceManager.GetString("IDS_REPLACE_FILE_TITLE", resourceCulture);
            }
        }

        internal static string IS_READONLY
        {
            get
            {
                return ResourceManager.GetString("IS_READONLY", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Autodesk.ProcessPower.Common.PnPCommonMgdRes", typeof(PnPCommonMgdRes).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string UNSAVED_DATA
        {
            get
            {
                return ResourceManager.GetString("UNSAVED_DATA", resourceCulture);
            }
        }
    }
}
