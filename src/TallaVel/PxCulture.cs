/*
 * Looks up localized text for the current culture by reading public static string fields from a
 * culture-specific type in PxCultureStrings.dll, which is loaded from the same directory as this
 * assembly. The culture and the resolved strings type live in HttpContext.Items during a request,
 * or in one process-wide Hashtable outside a request. The loaded assembly and its directory are
 * cached in static fields that every request shares. Setting CurrentCulture clears the cached
 * type, so the next GetText resolves the type again for the new culture. It also pushes the
 * culture to the page and the thread.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.IO;
using System.ComponentModel;


namespace TallaVel
{
    public static class PxCulture
    {
        /// <summary>
        /// Cached directory of this assembly; empty means it has not been computed yet, so
        /// FullPathAssembly fills it on first read.
        /// </summary>
        private static string sFullPathAssembly = string.Empty;  // FullPathAssembly
        // Culture and CultureType belong to the request, as users of other cultures run theirs at the same time (outside a request, to the process)
        static CultureInfo ciCulture { get { return (CultureInfo)Store["PxCulture.Culture"]; } set { Store["PxCulture.Culture"] = value; } }  // Culture
        /// <summary>
        /// Loaded once and then reused by every request and culture, because all culture types live
        /// in this one assembly.
        /// </summary>
        private static Assembly asCultureAssembly = null;  // CultureAssembly
        /// <summary>
        /// Cached in the same per-request store as the culture, so each request resolves its own
        /// strings type; null means it must be resolved again.
        /// </summary>
        private static Type ctCultureType { get { return (Type)Store["PxCulture.CultureType"]; } set { Store["PxCulture.CultureType"] = value; } }    // CultureType
        private static readonly System.Collections.Hashtable aProcessStore = new System.Collections.Hashtable();
        static System.Collections.IDictionary Store
        {
            // HttpContext.Items lasts for a single request, so culture choices from different
            // requests do not mix; without a context all callers share aProcessStore.
            get { return System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current.Items : aProcessStore; }
        }


        #region Property
        /// <summary>
        /// Gets the current CultureInfo.
        /// </summary>
        [Description("Gets the current CultureInfo.")]
        [Browsable(false)]
        public static CultureInfo CurrentCulture
        {
            get
            {
                // Nothing stored yet means the thread's culture becomes the default, and it is
                // stored so later reads in the same scope return it.
                if (ciCulture != null)
                {
                    return ciCulture;
                }
                else
                {
                    // Set Default Culture
                    ciCulture = Thread.CurrentThread.CurrentCulture;
                    return ciCulture;
                }
            }
            set
            {
                ciCulture = value;
                // Clearing the type makes CultureType look up the strings type for the new culture
                // on its next read, instead of reusing the old one.
                ctCultureType = null;
                // Expects a current HttpContext whose handler is a Page, because the page's
                // culture settings are updated along with the stored value.
                System.Web.UI.Page p = System.Web.HttpContext.Current.Handler as System.Web.UI.Page;
                p.UICulture = value.ToString();
                p.Culture = value.ToString();
                // CreateSpecificCulture turns a neutral name such as "en" into a specific culture,
                // which formatting needs; the UI culture may stay neutral.
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(value.ToString());
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(value.ToString());

            }

        }

        public static string DateFormat
        {
            get {
                string sDateFormat = PxCulture.GetText("sDateFormat");
                // GetText returns this sentinel when the key is missing, so the US-style pattern
                // is used instead.
                if (sDateFormat == "No resource !!!"){
                    sDateFormat = "MM/dd/yyyy";
                }
                return sDateFormat;
            }
        }

        /// <summary>
        /// Gets the FullPathAssembly.
        /// </summary>
        [Description("Gets the FullPathAssembly.")]
        [Browsable(false)]
        static string FullPathAssembly
        {
            get
            {
                if (!String.IsNullOrEmpty(sFullPathAssembly))
                {
                    return sFullPathAssembly;
                }
                else
                {
                    // CodeBase is a URI; LocalPath turns it into a file path, and only its
                    // directory is kept for locating PxCultureStrings.dll.
                    sFullPathAssembly = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(PxCulture)).CodeBase).LocalPath);
                    return sFullPathAssembly;
                }
            }
            set { sFullPathAssembly = value; }
        }
        /// <summary>
        /// Gets the current CultureAssembly.
        /// </summary>
        [Description("Gets the current CultureAssembly.")]
        [Browsable(false)]
        static Assembly CultureAssembly
        {
            get
            {
                if (asCultureAssembly != null)
                {
                    return asCultureAssembly;
                }
                else
                {
                    // LoadFile needs an absolute path, which FullPathAssembly provides.
                    asCultureAssembly = Assembly.LoadFile(Path.Combine(FullPathAssembly, "PxCultureStrings.dll"));
                    return asCultureAssembly;
                }
            }
            set { asCultureAssembly = value; }
        }

        /// <summary>
        /// Gets the current CultureAssembly.
        /// </summary>
        [Description("Gets the current CultureAssembly.")]
        [Browsable(false)]
        static Type CultureType
        {
            get
            {
                if (ctCultureType != null)
                {
                    return ctCultureType;
                }
                else
                {
                    String sResourceName;
                    // For example, "pt-BR" becomes "pt_br", so the type looked up is
                    // PxCultureStrings.PxCultureStrings_pt_br.
                    sResourceName = CurrentCulture.ToString().ToLower().Replace("-", "_");
                    sResourceName = "PxCultureStrings.PxCultureStrings_" + sResourceName;
                    ctCultureType = CultureAssembly.GetType(sResourceName);
                    // Cultures without their own type fall back to the en_us type; if that is
                    // missing too, the result stays null.
                    if (ctCultureType == null)
                    {
                        sResourceName = "PxCultureStrings.PxCultureStrings_en_us";
                        ctCultureType = CultureAssembly.GetType(sResourceName);
                    }
                    return ctCultureType;
                }
            }
            set { ctCultureType = value; }
        }
        #endregion Property

        #region Public Function

        /// <summary>
        /// Get the Text of current CultureInfo.
        /// </summary>
        [Browsable(false)]
        [Description("Get the Text of current CultureInfo.")]
        public static String GetText(String NameText)
        {

            try
            {
                // Reads a public static field named NameText, with no target object; a missing
                // field, a non-string value or a null type throws, and the catch handles it.
                String sResult = (String)CultureType.InvokeMember(NameText, BindingFlags.GetField | BindingFlags.Static | BindingFlags.Public, null, null, null);
                if (!String.IsNullOrEmpty(sResult)) return sResult;
                return "No resource !!!";
            }
            catch
            {
                // Any failure, including the strings assembly not loading, yields the same
                // sentinel as an empty value, so callers check only one string.
                return "No resource !!!";
            }

        }

        #endregion


    }

}
