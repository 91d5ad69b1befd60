/*
 * Holds the data for one menu entry: identifying name, display texts, target URL, image, colors
 * and border, plus a ParentName that links the entry to another entry's Name to form a tree. The
 * public properties are plain read/write pass-throughs with no validation. The internal ones
 * (IsParent, Level, InternalVisible, InternalEnabled, DownArrow) are reachable only from inside
 * the assembly and hold state used while the menu runs. PxMenuItems stores these objects and looks
 * them up by Name and ParentName.
 */
using System.Drawing;
using System.Drawing.Design;

namespace TallaVel
{
    public class PxMenuItem
    {
        /// <summary>
        /// PxMenuItems compares Name in lowercase on both sides, so two items whose names differ
        /// only in letter case count as the same name there.
        /// </summary>
        private string _Name;
        private string _Text;
        private string _SmallText;
        private string _UrlPath;
        /// <summary>
        /// Refers to the Name of the parent entry. PxMenuItems.IsParentFromName reports a name as a
        /// parent as soon as any item carries that name here.
        /// </summary>
        private string _ParentName;
        private string _ImageUrl;
        /// <summary>
        /// Colors start as Color.Empty and BorderWidth as 0 unless set. Nothing in this class
        /// applies other defaults.
        /// </summary>
        private Color _BackColor;
        private Color _ForeColor;
        private Color _BorderColor;
        private int _BorderWidth;

        //usati solo in esecuzione
        private bool _IsParent;
        /// <summary>
        /// Level and IsParent are internal, so code outside the assembly cannot set them.
        /// AddMenuItem leaves them at 0 and false.
        /// </summary>
        private int _Level;

        private string _FormContent;

        /// <summary>
        /// Enabled and Visible start true, as do their internal counterparts, so a new item is
        /// shown and active until a flag is cleared.
        /// </summary>
        private bool _Enabled = true;
        private bool _Visible = true;
        private bool _InternalVisible = true;
        private bool _InternalEnabled = true;

        private bool _DownArrow = false;

        /// <summary>
        /// Only Name, ParentName and Text are initialised to empty. PxMenuItems calls ToLower on
        /// Name and ParentName of every stored item, so those two must not be set to null later or
        /// its lookups throw. SmallText, UrlPath, ImageUrl and FormContent stay null unless
        /// assigned; AddMenuItem assigns empty strings to them.
        /// </summary>
        public PxMenuItem()
        {
            _Name = string.Empty;
            _ParentName = string.Empty;
            _Text = string.Empty;
        }

        /// <summary>
        /// Name della pagina;
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        /// <summary>
        /// Label del menu
        /// </summary>
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }
        /// <summary>
        /// Visualizzazione orizzontale
        /// </summary>
        public string SmallText
        {
            get
            {
                return _SmallText;
            }
            set
            {
                _SmallText = value;
            }
        }
        public string UrlPath
        {
            get
            {
                return _UrlPath;
            }
            set
            {
                _UrlPath = value;
            }
        }

        public string ParentName
        {
            get
            {
                return _ParentName;
            }
            set
            {
                _ParentName = value;
            }
        }

        public string ImageUrl
        {
            get
            {
                return _ImageUrl;
            }
            set
            {
                _ImageUrl = value;
            }
        }

        public Color BackColor
        {
            get
            {
                return _BackColor;
            }
            set
            {
                _BackColor = value;
            }
        }

        public Color ForeColor
        {
            get
            {
                return _ForeColor;
            }
            set
            {
                _ForeColor = value;
            }
        }

        public Color BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {
                _BorderColor = value;
            }
        }

        public int BorderWidth
        {
            get
            {
                return _BorderWidth;
            }
            set
            {
                _BorderWidth = value;
            }
        }

        public string FormContent
        {
            get
            {
                return _FormContent;
            }
            set
            {
                _FormContent = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
            }
        }


        internal bool IsParent
        {
            get
            {
                return _IsParent;
            }
            set
            {
                _IsParent = value;
            }
        }

        internal int Level
        {
            get
            {
                return _Level;
            }
            set
            {
                _Level = value;
            }
        }

        internal bool InternalVisible
        {
            get
            {
                return _InternalVisible;
            }
            set
            {
                _InternalVisible = value;
            }
        }

        internal bool InternalEnabled
        {
            get
            {
                return _InternalEnabled;
            }

            set
            {
                _InternalEnabled = value;
            }
        }

        internal bool DownArrow
        {
            get
            {
                return _DownArrow;
            }
            set
            {
                _DownArrow = value;
            }
        }
    }
}
