/*
 * Keeps a flat set of string properties that WPF bindings read, and raises PropertyChanged through
 * one shared Notify helper whenever a stored value really changes. Every setter takes the same
 * path: it compares the incoming value with its private backing field, stores it, and then passes
 * the property's own name to Notify, so only bindings on that name refresh. All text properties
 * start as empty strings and stay empty until outside code assigns them. The two image paths
 * instead start at pictures packed into the WCExpress assembly, and Clear sends only those two
 * back to their starting values through the setters.
 */
using System.ComponentModel;

namespace WCExpress
{
    /// <summary>
    /// Implementing INotifyPropertyChanged lets a WPF binding on any of these properties hear about
    /// later assignments: the binding subscribes to PropertyChanged and rereads the getter whose
    /// name the event carries. The class has no access modifier, so it is internal, and only code
    /// in the same assembly can create it or assign its properties.
    /// </summary>
    class BindingObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until the first handler subscribes, which is why Notify tests it before
        /// raising. One event serves every property, and handlers tell the properties apart by the
        /// name in the event arguments.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends this object as sender and propName as the changed property. The name must equal
        /// the property identifier exactly, letter case included: an event named "main_title" or
        /// "MainTitle" does not match a binding to Main_Title, which keeps showing its old text.
        /// The method is protected, so outside code can trigger it only by assigning a property,
        /// while a derived class can call it directly.
        /// </summary>
        protected void Notify(string propName)
        {
            // With no subscriber the assignment still lands in the field and nothing else happens.
            // A binding attached afterwards reads the getter directly, so a value set before any
            // control was bound is not lost.
            if (this.PropertyChanged != null)
            {
                // Handlers run synchronously inside the setter that called Notify, so the field
                // must already hold the new value when this line runs. That is why every setter
                // below assigns first and notifies second.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Because the field starts as an empty string, a bound control shows no text until a value
        /// is assigned, and the setter's comparison never meets null unless a caller passes one in.
        /// </summary>
        private string _Main_Title = "";

        public string Main_Title
        {
            // The getter only returns the field, so a binding can read it as often as it likes
            // with no side effect and no event.
            get { return _Main_Title; }
            set
            {
                // String != compares characters ordinally and case-sensitively, not references.
                // Assigning "Scan" over "Scan" does nothing, while "Scan" over "scan", or "Scan "
                // with a trailing space, stores the value and raises one event. Without this
                // check, every repeated assignment of an unchanged text would make each bound
                // control reread it.
                if (_Main_Title != value)
                {
                    // Written before Notify because the handlers read the value back through the
                    // getter while the event is being raised.
                    _Main_Title = value;
                    this.Notify("Main_Title"); // 接著把屬性作為參數, 去做呼叫Notify
                }
            }
        }

        /// <summary>
        /// Like every backing field here, this one is private, so the public setter is the only way
        /// to change it. That keeps the rule that every change to a stored text is followed by a
        /// PropertyChanged event.
        /// </summary>
        private string _Main_Front = "";

        public string Main_Front
        {
            get { return _Main_Front; }
            set
            {
                // A null value passes this check against "" and is stored, raising one event,
                // after which the getter returns null. A second null is then ignored because null
                // equals null in a string comparison, and assigning "" after that raises again
                // because null and "" differ.
                if (_Main_Front != value)
                {
                    _Main_Front = value;
                    // This literal has to match the property name Main_Front. A setter copied to
                    // make a new property needs its string changed too; otherwise the new property
                    // would refresh bindings on the old name and its own controls would stay
                    // stale.
                    this.Notify("Main_Front");
                }
            }
        }

        private string _Main_Back = "";

        public string Main_Back
        {
            // Main_Back and Main_Front are independent: assigning one raises only its own name, so
            // controls bound to the other are not reread.
            get { return _Main_Back; }
            set
            {
                if (_Main_Back != value)
                {
                    _Main_Back = value;
                    this.Notify("Main_Back");
                }
            }
        }

        private string _Main_Lang = "";

        public string Main_Lang
        {
            get { return _Main_Lang; }
            set
            {
                // Worked trace: starting from "", assigning "A", then "B", then "B" again raises
                // two events named Main_Lang, one per real change. The third assignment leaves
                // both the field and the bindings as they were.
                if (_Main_Lang != value)
                {
                    _Main_Lang = value;
                    this.Notify("Main_Lang");
                }
            }
        }

        

        /// <summary>
        /// From here on the names are upper case, while the four above are mixed case. Bindings
        /// look properties up by the name exactly as declared, so each binding path must spell it
        /// the same way, case included.
        /// </summary>
        private string _MAIN_SINGLE_SIDE = "";

        public string MAIN_SINGLE_SIDE
        {
            get { return _MAIN_SINGLE_SIDE; }
            set
            {
                if (_MAIN_SINGLE_SIDE != value)
                {
                    _MAIN_SINGLE_SIDE = value;
                    this.Notify("MAIN_SINGLE_SIDE");
                }
            }
        }

        private string _MAIN_DOUBLE_SIDE = "";

        public string MAIN_DOUBLE_SIDE
        {
            get { return _MAIN_DOUBLE_SIDE; }
            set
            {
                // The comparison ignores culture. Two strings that look the same on screen but are
                // encoded differently, such as an accented letter stored as one character or as a
                // letter plus a combining mark, count as different and trigger a notification.
                if (_MAIN_DOUBLE_SIDE != value)
                {
                    _MAIN_DOUBLE_SIDE = value;
                    this.Notify("MAIN_DOUBLE_SIDE");
                }
            }
        }

        private string _MAIN_CHINESE_OPTION = "";

        public string MAIN_CHINESE_OPTION
        {
            get { return _MAIN_CHINESE_OPTION; }
            set
            {
                // No value is trimmed, checked or converted before it is stored, so whatever text
                // the caller passes, whether multi-line or empty, is exactly what bound controls
                // show.
                if (_MAIN_CHINESE_OPTION != value)
                {
                    _MAIN_CHINESE_OPTION = value;
                    this.Notify("MAIN_CHINESE_OPTION");
                }
            }
        }

        private string _MAIN_CAPITAL = "";

        public string MAIN_CAPITAL
        {
            get { return _MAIN_CAPITAL; }
            set
            {
                // Assigning this property raises only "MAIN_CAPITAL". EDITDLG_MENU_CAPITAL further
                // down is a separate field with its own event, so a value given to one is never
                // copied into the other.
                if (_MAIN_CAPITAL != value)
                {
                    _MAIN_CAPITAL = value;
                    this.Notify("MAIN_CAPITAL");
                }
            }
        }

        private string _MAIN_SCAN_CTRL = "";

        public string MAIN_SCAN_CTRL
        {
            get { return _MAIN_SCAN_CTRL; }
            set
            {
                if (_MAIN_SCAN_CTRL != value)
                {
                    _MAIN_SCAN_CTRL = value;
                    this.Notify("MAIN_SCAN_CTRL");
                }
            }
        }

        private string _MAIN_CALIBRATE = "";

        public string MAIN_CALIBRATE
        {
            get { return _MAIN_CALIBRATE; }
            set
            {
                if (_MAIN_CALIBRATE != value)
                {
                    _MAIN_CALIBRATE = value;
                    this.Notify("MAIN_CALIBRATE");
                }
            }
        }

        private string _MAIN_IGNORE_BACK = "";

        public string MAIN_IGNORE_BACK
        {
            get { return _MAIN_IGNORE_BACK; }
            set
            {
                if (_MAIN_IGNORE_BACK != value)
                {
                    _MAIN_IGNORE_BACK = value;
                    this.Notify("MAIN_IGNORE_BACK");
                }
            }
        }

        private string _MAIN_RESCAN = "";

        public string MAIN_RESCAN
        {
            get { return _MAIN_RESCAN; }
            set
            {
                // The three rescan texts, MAIN_RESCAN, MAIN_RESCAN_FRONT and MAIN_RESCAN_BACK, are
                // each stored and signalled on their own. Assigning one leaves the other two and
                // their bindings untouched.
                if (_MAIN_RESCAN != value)
                {
                    _MAIN_RESCAN = value;
                    this.Notify("MAIN_RESCAN");
                }
            }
        }

        private string _MAIN_RESCAN_FRONT = "";

        public string MAIN_RESCAN_FRONT
        {
            get { return _MAIN_RESCAN_FRONT; }
            set
            {
                if (_MAIN_RESCAN_FRONT != value)
                {
                    _MAIN_RESCAN_FRONT = value;
                    this.Notify("MAIN_RESCAN_FRONT");
                }
            }
        }

        private string _MAIN_RESCAN_BACK = "";

        public string MAIN_RESCAN_BACK
        {
            get { return _MAIN_RESCAN_BACK; }
            set
            {
                if (_MAIN_RESCAN_BACK != value)
                {
                    _MAIN_RESCAN_BACK = value;
                    this.Notify("MAIN_RESCAN_BACK");
                }
            }
        }

        private string _MAIN_SCAN = "";

        public string MAIN_SCAN
        {
            get { return _MAIN_SCAN; }
            set
            {
                if (_MAIN_SCAN != value)
                {
                    _MAIN_SCAN = value;
                    // If a handler assigns another property of this object from inside its
                    // PropertyChanged callback, that triggers a nested Notify before this setter
                    // returns. Because this field is already updated, the nested code reads the
                    // new value.
                    this.Notify("MAIN_SCAN");
                }
            }
        }

        private string _MAIN_AUTO_RECOG = "";

        public string MAIN_AUTO_RECOG
        {
            get { return _MAIN_AUTO_RECOG; }
            set
            {
                if (_MAIN_AUTO_RECOG != value)
                {
                    _MAIN_AUTO_RECOG = value;
                    this.Notify("MAIN_AUTO_RECOG");
                }
            }
        }

        private string _MAIN_SHOW_EDIT_DLG = "";

        public string MAIN_SHOW_EDIT_DLG
        {
            get { return _MAIN_SHOW_EDIT_DLG; }
            set
            {
                if (_MAIN_SHOW_EDIT_DLG != value)
                {
                    _MAIN_SHOW_EDIT_DLG = value;
                    this.Notify("MAIN_SHOW_EDIT_DLG");
                }
            }
        }

        private string _MAIN_AUTO_SCAN = "";

        public string MAIN_AUTO_SCAN
        {
            get { return _MAIN_AUTO_SCAN; }
            set
            {
                if (_MAIN_AUTO_SCAN != value)
                {
                    _MAIN_AUTO_SCAN = value;
                    // If a handler throws, the exception propagates out of this setter to whoever
                    // assigned the property. By then the field already holds the new value, so the
                    // stored text and what some bound controls show can differ afterwards.
                    this.Notify("MAIN_AUTO_SCAN");
                }
            }
        }

        private string _MAIN_RECOG_TO_OL = "";

        public string MAIN_RECOG_TO_OL
        {
            get { return _MAIN_RECOG_TO_OL; }
            set
            {
                if (_MAIN_RECOG_TO_OL != value)
                {
                    _MAIN_RECOG_TO_OL = value;
                    this.Notify("MAIN_RECOG_TO_OL");
                }
            }
        }

        private string _MAIN_CLOSE = "";

        public string MAIN_CLOSE
        {
            get { return _MAIN_CLOSE; }
            set
            {
                if (_MAIN_CLOSE != value)
                {
                    _MAIN_CLOSE = value;
                    this.Notify("MAIN_CLOSE");
                }
            }
        }

        /// <summary>
        /// The address-part texts from here through EDITDLG_ADDRESS_COUNTRY are plain independent
        /// properties. Their order in the class has no effect on notification order; events fire
        /// only in the order in which callers assign them.
        /// </summary>
        private string _EDITDLG_ADDRESS_TITLE = "";

        public string EDITDLG_ADDRESS_TITLE
        {
            get { return _EDITDLG_ADDRESS_TITLE; }
            set
            {
                if (_EDITDLG_ADDRESS_TITLE != value)
                {
                    _EDITDLG_ADDRESS_TITLE = value;
                    this.Notify("EDITDLG_ADDRESS_TITLE");
                }
            }
        }

        private string _EDITDLG_ADDRESS_FULL = "";

        public string EDITDLG_ADDRESS_FULL
        {
            get { return _EDITDLG_ADDRESS_FULL; }
            set
            {
                if (_EDITDLG_ADDRESS_FULL != value)
                {
                    _EDITDLG_ADDRESS_FULL = value;
                    this.Notify("EDITDLG_ADDRESS_FULL");
                }
            }
        }

        private string _EDITDLG_ADDRESS_STREET = "";

        public string EDITDLG_ADDRESS_STREET
        {
            get { return _EDITDLG_ADDRESS_STREET; }
            set
            {
                if (_EDITDLG_ADDRESS_STREET != value)
                {
                    _EDITDLG_ADDRESS_STREET = value;
                    this.Notify("EDITDLG_ADDRESS_STREET");
                }
            }
        }

        private string _EDITDLG_ADDRESS_CITY = "";

        public string EDITDLG_ADDRESS_CITY
        {
            get { return _EDITDLG_ADDRESS_CITY; }
            set
            {
                if (_EDITDLG_ADDRESS_CITY != value)
                {
                    _EDITDLG_ADDRESS_CITY = value;
                    this.Notify("EDITDLG_ADDRESS_CITY");
                }
            }
        }

        private string _EDITDLG_ADDRESS_STATE = "";

        public string EDITDLG_ADDRESS_STATE
        {
            get { return _EDITDLG_ADDRESS_STATE; }
            set
            {
                if (_EDITDLG_ADDRESS_STATE != value)
                {
                    _EDITDLG_ADDRESS_STATE = value;
                    this.Notify("EDITDLG_ADDRESS_STATE");
                }
            }
        }

        private string _EDITDLG_ADDRESS_ZIP = "";

        public string EDITDLG_ADDRESS_ZIP
        {
            get { return _EDITDLG_ADDRESS_ZIP; }
            set
            {
                if (_EDITDLG_ADDRESS_ZIP != value)
                {
                    _EDITDLG_ADDRESS_ZIP = value;
                    this.Notify("EDITDLG_ADDRESS_ZIP");
                }
            }
        }

        private string _EDITDLG_ADDRESS_COUNTRY = "";

        public string EDITDLG_ADDRESS_COUNTRY
        {
            get { return _EDITDLG_ADDRESS_COUNTRY; }
            set
            {
                if (_EDITDLG_ADDRESS_COUNTRY != value)
                {
                    _EDITDLG_ADDRESS_COUNTRY = value;
                    this.Notify("EDITDLG_ADDRESS_COUNTRY");
                }
            }
        }

        private string _CONFIRM = "";

        /// <summary>
        /// Any number of controls may bind to CONFIRM on the same instance. One assignment raises
        /// one event, and every binding listening for this name rereads the getter.
        /// </summary>
        public string CONFIRM
        {
            get { return _CONFIRM; }
            set
            {
                if (_CONFIRM != value)
                {
                    _CONFIRM = value;
                    this.Notify("CONFIRM");
                }
            }
        }

        private string _CANCEL = "";

        public string CANCEL
        {
            get { return _CANCEL; }
            set
            {
                if (_CANCEL != value)
                {
                    _CANCEL = value;
                    this.Notify("CANCEL");
                }
            }
        }

        private string _CALIBRATE_TITLE = "";

        public string CALIBRATE_TITLE
        {
            get { return _CALIBRATE_TITLE; }
            set
            {
                // CALIBRATE_TITLE and MAIN_CALIBRATE are distinct fields. The change check here
                // compares only against this property's own previous value, so giving both the
                // same text still raises one event for each.
                if (_CALIBRATE_TITLE != value)
                {
                    _CALIBRATE_TITLE = value;
                    this.Notify("CALIBRATE_TITLE");
                }
            }
        }

        private string _CALIBRATE_CONTENT = "";

        public string CALIBRATE_CONTENT
        {
            get { return _CALIBRATE_CONTENT; }
            set
            {
                if (_CALIBRATE_CONTENT != value)
                {
                    _CALIBRATE_CONTENT = value;
                    this.Notify("CALIBRATE_CONTENT");
                }
            }
        }

        private string _CHINESEOPTION_TITLE = "";

        /// <summary>
        /// The CHINESEOPTION texts, down to CHINESEOPTION_CHT_HK, are separate fields with no value
        /// derived from another, so each must be assigned on its own to appear.
        /// </summary>
        public string CHINESEOPTION_TITLE
        {
            get { return _CHINESEOPTION_TITLE; }
            set
            {
                if (_CHINESEOPTION_TITLE != value)
                {
                    _CHINESEOPTION_TITLE = value;
                    this.Notify("CHINESEOPTION_TITLE");
                }
            }
        }

        private string _CHINESEOPTION_OUTPUT = "";

        public string CHINESEOPTION_OUTPUT
        {
            get { return _CHINESEOPTION_OUTPUT; }
            set
            {
                if (_CHINESEOPTION_OUTPUT != value)
                {
                    _CHINESEOPTION_OUTPUT = value;
                    this.Notify("CHINESEOPTION_OUTPUT");
                }
            }
        }

        private string _CHINESEOPTION_CHT = "";

        /// <summary>
        /// Assigning CHINESEOPTION_CHT never refreshes controls bound to CHINESEOPTION_CHT_TW or
        /// CHINESEOPTION_CHT_HK. The event carries the exact name, and a binding matches it whole,
        /// not by prefix.
        /// </summary>
        public string CHINESEOPTION_CHT
        {
            get { return _CHINESEOPTION_CHT; }
            set
            {
                if (_CHINESEOPTION_CHT != value)
                {
                    _CHINESEOPTION_CHT = value;
                    this.Notify("CHINESEOPTION_CHT");
                }
            }
        }

        private string _CHINESEOPTION_CHS = "";

        public string CHINESEOPTION_CHS
        {
            get { return _CHINESEOPTION_CHS; }
            set
            {
                if (_CHINESEOPTION_CHS != value)
                {
                    _CHINESEOPTION_CHS = value;
                    this.Notify("CHINESEOPTION_CHS");
                }
            }
        }

        private string _CHINESEOPTION_WITH_HK = "";

        public string CHINESEOPTION_WITH_HK
        {
            get { return _CHINESEOPTION_WITH_HK; }
            set
            {
                if (_CHINESEOPTION_WITH_HK != value)
                {
                    _CHINESEOPTION_WITH_HK = value;
                    this.Notify("CHINESEOPTION_WITH_HK");
                }
            }
        }

        private string _CHINESEOPTION_CHT_TW = "";

        public string CHINESEOPTION_CHT_TW
        {
            get { return _CHINESEOPTION_CHT_TW; }
            set
            {
                if (_CHINESEOPTION_CHT_TW != value)
                {
                    _CHINESEOPTION_CHT_TW = value;
                    this.Notify("CHINESEOPTION_CHT_TW");
                }
            }
        }

        private string _CHINESEOPTION_CHT_HK = "";

        public string CHINESEOPTION_CHT_HK
        {
            get { return _CHINESEOPTION_CHT_HK; }
            set
            {
                if (_CHINESEOPTION_CHT_HK != value)
                {
                    _CHINESEOPTION_CHT_HK = value;
                    this.Notify("CHINESEOPTION_CHT_HK");
                }
            }
        }

        private string _EDITDLG_TITLE = "";

        public string EDITDLG_TITLE
        {
            get { return _EDITDLG_TITLE; }
            set
            {
                if (_EDITDLG_TITLE != value)
                {
                    _EDITDLG_TITLE = value;
                    this.Notify("EDITDLG_TITLE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_VIEW = "";

        /// <summary>
        /// The class keeps no grouping of the tooltip texts, so a caller updating a whole toolbar
        /// assigns each property in turn and gets one event per text that actually changed.
        /// </summary>
        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_VIEW
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_VIEW; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_VIEW != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_VIEW = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_VIEW");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOGSIDE = "";

        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOGSIDE
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOGSIDE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOGSIDE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOGSIDE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOGSIDE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOMB = "";

        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOMB
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOMB; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOMB != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOMB = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOMB");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_CONTRAST = "";

        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_CONTRAST
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_CONTRAST; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_CONTRAST != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_CONTRAST = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_CONTRAST");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_DEFRAME = "";

        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_DEFRAME
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_DEFRAME; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_DEFRAME != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_DEFRAME = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_DEFRAME");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_ANGLEREVERSE = "";

        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_ANGLEREVERSE
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_ANGLEREVERSE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_ANGLEREVERSE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_ANGLEREVERSE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_ANGLEREVERSE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_ROTATECARD = "";

        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_ROTATECARD
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_ROTATECARD; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_ROTATECARD != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_ROTATECARD = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_ROTATECARD");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOG = "";

        public string EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOG
        {
            get { return _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOG; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOG != value)
                {
                    _EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOG = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_TOOLTIP_RECOG");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_VIEW_CURRENT_ITEM = "";

        public string EDITDLG_IMG_TOOLBAR_VIEW_CURRENT_ITEM
        {
            get { return _EDITDLG_IMG_TOOLBAR_VIEW_CURRENT_ITEM; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_VIEW_CURRENT_ITEM != value)
                {
                    _EDITDLG_IMG_TOOLBAR_VIEW_CURRENT_ITEM = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_VIEW_CURRENT_ITEM");
                }
            }
        }

        /// <summary>
        /// EDITDLG_IMG_TOOLBAR_LANG is unrelated to Main_Lang in this class. Changing one neither
        /// updates nor notifies the other.
        /// </summary>
        private string _EDITDLG_IMG_TOOLBAR_LANG = "";

        public string EDITDLG_IMG_TOOLBAR_LANG
        {
            get { return _EDITDLG_IMG_TOOLBAR_LANG; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_LANG != value)
                {
                    _EDITDLG_IMG_TOOLBAR_LANG = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_LANG");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOGCORE = "";

        public string EDITDLG_IMG_TOOLBAR_RECOGCORE
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOGCORE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOGCORE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOGCORE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOGCORE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_AREA = "";

        public string EDITDLG_IMG_TOOLBAR_AREA
        {
            get { return _EDITDLG_IMG_TOOLBAR_AREA; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_AREA != value)
                {
                    _EDITDLG_IMG_TOOLBAR_AREA = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_AREA");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOMB_CANDIDATE = "";

        public string EDITDLG_IMG_TOOLBAR_RECOMB_CANDIDATE
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOMB_CANDIDATE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOMB_CANDIDATE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOMB_CANDIDATE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOMB_CANDIDATE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_BEFORE = "";

        public string EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_BEFORE
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_BEFORE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_BEFORE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_BEFORE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_BEFORE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_AFTER = "";

        public string EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_AFTER
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_AFTER; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_AFTER != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_AFTER = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOMB_RELATION_AFTER");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_REVERSE = "";

        public string EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_REVERSE
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_REVERSE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_REVERSE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_REVERSE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_REVERSE");
                }
            }
        }

        /// <summary>
        /// The Notify literal spells out the full long name. A typo in it still compiles, because
        /// the name is an ordinary string, and shows up only as a control that never refreshes
        /// after this property changes.
        /// </summary>
        private string _EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_ANTIWHITE = "";

        public string EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_ANTIWHITE
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_ANTIWHITE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_ANTIWHITE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_ANTIWHITE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOMB_CONTRAST_ANTIWHITE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOMB_DEFRAME_CONTENT = "";

        public string EDITDLG_IMG_TOOLBAR_RECOMB_DEFRAME_CONTENT
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOMB_DEFRAME_CONTENT; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOMB_DEFRAME_CONTENT != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOMB_DEFRAME_CONTENT = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOMB_DEFRAME_CONTENT");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_ANGLEREVERSE_ANGLE = "";

        public string EDITDLG_IMG_TOOLBAR_ANGLEREVERSE_ANGLE
        {
            get { return _EDITDLG_IMG_TOOLBAR_ANGLEREVERSE_ANGLE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_ANGLEREVERSE_ANGLE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_ANGLEREVERSE_ANGLE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_ANGLEREVERSE_ANGLE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_ROTATECARD_ROTATE = "";

        public string EDITDLG_IMG_TOOLBAR_ROTATECARD_ROTATE
        {
            get { return _EDITDLG_IMG_TOOLBAR_ROTATECARD_ROTATE; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_ROTATECARD_ROTATE != value)
                {
                    _EDITDLG_IMG_TOOLBAR_ROTATECARD_ROTATE = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_ROTATECARD_ROTATE");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOG_ALL = "";

        public string EDITDLG_IMG_TOOLBAR_RECOG_ALL
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOG_ALL; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOG_ALL != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOG_ALL = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOG_ALL");
                }
            }
        }

        private string _EDITDLG_IMG_TOOLBAR_RECOG_RECOG = "";

        public string EDITDLG_IMG_TOOLBAR_RECOG_RECOG
        {
            get { return _EDITDLG_IMG_TOOLBAR_RECOG_RECOG; }
            set
            {
                if (_EDITDLG_IMG_TOOLBAR_RECOG_RECOG != value)
                {
                    _EDITDLG_IMG_TOOLBAR_RECOG_RECOG = value;
                    this.Notify("EDITDLG_IMG_TOOLBAR_RECOG_RECOG");
                }
            }
        }

        private string _EDITDLG_IMG_RESIZE_ORIGIN = "";

        public string EDITDLG_IMG_RESIZE_ORIGIN
        {
            get { return _EDITDLG_IMG_RESIZE_ORIGIN; }
            set
            {
                if (_EDITDLG_IMG_RESIZE_ORIGIN != value)
                {
                    _EDITDLG_IMG_RESIZE_ORIGIN = value;
                    this.Notify("EDITDLG_IMG_RESIZE_ORIGIN");
                }
            }
        }

        private string _EDITDLG_IMG_DELETE = "";

        public string EDITDLG_IMG_DELETE
        {
            get { return _EDITDLG_IMG_DELETE; }
            set
            {
                if (_EDITDLG_IMG_DELETE != value)
                {
                    _EDITDLG_IMG_DELETE = value;
                    this.Notify("EDITDLG_IMG_DELETE");
                }
            }
        }

        private string _EDITDLG_IMG_SAVE = "";

        public string EDITDLG_IMG_SAVE
        {
            get { return _EDITDLG_IMG_SAVE; }
            set
            {
                if (_EDITDLG_IMG_SAVE != value)
                {
                    _EDITDLG_IMG_SAVE = value;
                    this.Notify("EDITDLG_IMG_SAVE");
                }
            }
        }

        private string _EDITDLG_TITLE_OUTLOOK = "";

        public string EDITDLG_TITLE_OUTLOOK
        {
            get { return _EDITDLG_TITLE_OUTLOOK; }
            set
            {
                if (_EDITDLG_TITLE_OUTLOOK != value)
                {
                    _EDITDLG_TITLE_OUTLOOK = value;
                    this.Notify("EDITDLG_TITLE_OUTLOOK");
                }
            }
        }

        private string _EDITDLG_TITLE_NOTUSE = "";

        public string EDITDLG_TITLE_NOTUSE
        {
            get { return _EDITDLG_TITLE_NOTUSE; }
            set
            {
                if (_EDITDLG_TITLE_NOTUSE != value)
                {
                    _EDITDLG_TITLE_NOTUSE = value;
                    this.Notify("EDITDLG_TITLE_NOTUSE");
                }
            }
        }

        private string _EDITDLG_TITLE_PERSONAL = "";

        public string EDITDLG_TITLE_PERSONAL
        {
            get { return _EDITDLG_TITLE_PERSONAL; }
            set
            {
                if (_EDITDLG_TITLE_PERSONAL != value)
                {
                    _EDITDLG_TITLE_PERSONAL = value;
                    this.Notify("EDITDLG_TITLE_PERSONAL");
                }
            }
        }

        private string _EDITDLG_TITLE_NOTE = "";

        public string EDITDLG_TITLE_NOTE
        {
            get { return _EDITDLG_TITLE_NOTE; }
            set
            {
                if (_EDITDLG_TITLE_NOTE != value)
                {
                    _EDITDLG_TITLE_NOTE = value;
                    this.Notify("EDITDLG_TITLE_NOTE");
                }
            }
        }

        /// <summary>
        /// The item texts from here to EDITDLG_ITEM_TYPE_PRIMARY are all stored independently. No
        /// field in this class holds anything but the text last assigned to it, so reading one
        /// returns exactly that string.
        /// </summary>
        private string _EDITDLG_ITEM_FULL_NAME = "";

        public string EDITDLG_ITEM_FULL_NAME
        {
            get { return _EDITDLG_ITEM_FULL_NAME; }
            set
            {
                if (_EDITDLG_ITEM_FULL_NAME != value)
                {
                    _EDITDLG_ITEM_FULL_NAME = value;
                    this.Notify("EDITDLG_ITEM_FULL_NAME");
                }
            }
        }

        private string _EDITDLG_ITEM_LAST_NAME = "";

        public string EDITDLG_ITEM_LAST_NAME
        {
            get { return _EDITDLG_ITEM_LAST_NAME; }
            set
            {
                if (_EDITDLG_ITEM_LAST_NAME != value)
                {
                    _EDITDLG_ITEM_LAST_NAME = value;
                    this.Notify("EDITDLG_ITEM_LAST_NAME");
                }
            }
        }

        private string _EDITDLG_ITEM_FIRST_NAME = "";

        public string EDITDLG_ITEM_FIRST_NAME
        {
            get { return _EDITDLG_ITEM_FIRST_NAME; }
            set
            {
                if (_EDITDLG_ITEM_FIRST_NAME != value)
                {
                    _EDITDLG_ITEM_FIRST_NAME = value;
                    this.Notify("EDITDLG_ITEM_FIRST_NAME");
                }
            }
        }

        private string _EDITDLG_ITEM_POSITION = "";

        public string EDITDLG_ITEM_POSITION
        {
            get { return _EDITDLG_ITEM_POSITION; }
            set
            {
                if (_EDITDLG_ITEM_POSITION != value)
                {
                    _EDITDLG_ITEM_POSITION = value;
                    this.Notify("EDITDLG_ITEM_POSITION");
                }
            }
        }

        private string _EDITDLG_ITEM_COMPANY = "";

        public string EDITDLG_ITEM_COMPANY
        {
            get { return _EDITDLG_ITEM_COMPANY; }
            set
            {
                if (_EDITDLG_ITEM_COMPANY != value)
                {
                    _EDITDLG_ITEM_COMPANY = value;
                    this.Notify("EDITDLG_ITEM_COMPANY");
                }
            }
        }

        private string _EDITDLG_ITEM_DEPARTMENT = "";

        public string EDITDLG_ITEM_DEPARTMENT
        {
            get { return _EDITDLG_ITEM_DEPARTMENT; }
            set
            {
                if (_EDITDLG_ITEM_DEPARTMENT != value)
                {
                    _EDITDLG_ITEM_DEPARTMENT = value;
                    this.Notify("EDITDLG_ITEM_DEPARTMENT");
                }
            }
        }

        private string _EDITDLG_ITEM_TELEPHONE = "";

        public string EDITDLG_ITEM_TELEPHONE
        {
            get { return _EDITDLG_ITEM_TELEPHONE; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE != value)
                {
                    _EDITDLG_ITEM_TELEPHONE = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE");
                }
            }
        }

        /// <summary>
        /// EDITDLG_ITEM_TELEPHONE, its numbered OFFICE and HOME variants, and
        /// EDITDLG_ITEM_TYPE_OFFICE each keep their own field. Assigning the general telephone text
        /// does not fill in the numbered ones.
        /// </summary>
        private string _EDITDLG_ITEM_TELEPHONE_OFFICE1 = "";

        public string EDITDLG_ITEM_TELEPHONE_OFFICE1
        {
            get { return _EDITDLG_ITEM_TELEPHONE_OFFICE1; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE_OFFICE1 != value)
                {
                    _EDITDLG_ITEM_TELEPHONE_OFFICE1 = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE_OFFICE1");
                }
            }
        }

        private string _EDITDLG_ITEM_TELEPHONE_OFFICE2 = "";

        public string EDITDLG_ITEM_TELEPHONE_OFFICE2
        {
            get { return _EDITDLG_ITEM_TELEPHONE_OFFICE2; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE_OFFICE2 != value)
                {
                    _EDITDLG_ITEM_TELEPHONE_OFFICE2 = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE_OFFICE2");
                }
            }
        }

        private string _EDITDLG_ITEM_TELEPHONE_HOME1 = "";

        public string EDITDLG_ITEM_TELEPHONE_HOME1
        {
            get { return _EDITDLG_ITEM_TELEPHONE_HOME1; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE_HOME1 != value)
                {
                    _EDITDLG_ITEM_TELEPHONE_HOME1 = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE_HOME1");
                }
            }
        }

        private string _EDITDLG_ITEM_TELEPHONE_HOME2 = "";

        public string EDITDLG_ITEM_TELEPHONE_HOME2
        {
            get { return _EDITDLG_ITEM_TELEPHONE_HOME2; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE_HOME2 != value)
                {
                    _EDITDLG_ITEM_TELEPHONE_HOME2 = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE_HOME2");
                }
            }
        }

        private string _EDITDLG_ITEM_TELEPHONE_OTHER = "";

        public string EDITDLG_ITEM_TELEPHONE_OTHER
        {
            get { return _EDITDLG_ITEM_TELEPHONE_OTHER; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE_OTHER != value)
                {
                    _EDITDLG_ITEM_TELEPHONE_OTHER = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE_OTHER");
                }
            }
        }

        private string _EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN = "";

        public string EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN
        {
            get { return _EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN != value)
                {
                    _EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN");
                }
            }
        }

        private string _EDITDLG_ITEM_TELEPHONE_PRIMARY = "";

        public string EDITDLG_ITEM_TELEPHONE_PRIMARY
        {
            get { return _EDITDLG_ITEM_TELEPHONE_PRIMARY; }
            set
            {
                if (_EDITDLG_ITEM_TELEPHONE_PRIMARY != value)
                {
                    _EDITDLG_ITEM_TELEPHONE_PRIMARY = value;
                    this.Notify("EDITDLG_ITEM_TELEPHONE_PRIMARY");
                }
            }
        }

        /// <summary>
        /// EDITDLG_ITEM_FAX and its OFFICE, HOME and OTHER variants follow the same
        /// one-field-one-event rule, so setting four fax texts raises up to four separate events.
        /// </summary>
        private string _EDITDLG_ITEM_FAX = "";

        public string EDITDLG_ITEM_FAX
        {
            get { return _EDITDLG_ITEM_FAX; }
            set
            {
                if (_EDITDLG_ITEM_FAX != value)
                {
                    _EDITDLG_ITEM_FAX = value;
                    this.Notify("EDITDLG_ITEM_FAX");
                }
            }
        }

        private string _EDITDLG_ITEM_FAX_OFFICE = "";

        public string EDITDLG_ITEM_FAX_OFFICE
        {
            get { return _EDITDLG_ITEM_FAX_OFFICE; }
            set
            {
                if (_EDITDLG_ITEM_FAX_OFFICE != value)
                {
                    _EDITDLG_ITEM_FAX_OFFICE = value;
                    this.Notify("EDITDLG_ITEM_FAX_OFFICE");
                }
            }
        }

        private string _EDITDLG_ITEM_FAX_HOME = "";

        public string EDITDLG_ITEM_FAX_HOME
        {
            get { return _EDITDLG_ITEM_FAX_HOME; }
            set
            {
                if (_EDITDLG_ITEM_FAX_HOME != value)
                {
                    _EDITDLG_ITEM_FAX_HOME = value;
                    this.Notify("EDITDLG_ITEM_FAX_HOME");
                }
            }
        }

        private string _EDITDLG_ITEM_FAX_OTHER = "";

        public string EDITDLG_ITEM_FAX_OTHER
        {
            get { return _EDITDLG_ITEM_FAX_OTHER; }
            set
            {
                if (_EDITDLG_ITEM_FAX_OTHER != value)
                {
                    _EDITDLG_ITEM_FAX_OTHER = value;
                    this.Notify("EDITDLG_ITEM_FAX_OTHER");
                }
            }
        }

        private string _EDITDLG_ITEM_MOBILE = "";

        public string EDITDLG_ITEM_MOBILE
        {
            get { return _EDITDLG_ITEM_MOBILE; }
            set
            {
                if (_EDITDLG_ITEM_MOBILE != value)
                {
                    _EDITDLG_ITEM_MOBILE = value;
                    this.Notify("EDITDLG_ITEM_MOBILE");
                }
            }
        }

        private string _EDITDLG_ITEM_PAGER = "";

        public string EDITDLG_ITEM_PAGER
        {
            get { return _EDITDLG_ITEM_PAGER; }
            set
            {
                if (_EDITDLG_ITEM_PAGER != value)
                {
                    _EDITDLG_ITEM_PAGER = value;
                    this.Notify("EDITDLG_ITEM_PAGER");
                }
            }
        }

        private string _EDITDLG_ITEM_ADDRESS = "";

        public string EDITDLG_ITEM_ADDRESS
        {
            get { return _EDITDLG_ITEM_ADDRESS; }
            set
            {
                if (_EDITDLG_ITEM_ADDRESS != value)
                {
                    _EDITDLG_ITEM_ADDRESS = value;
                    this.Notify("EDITDLG_ITEM_ADDRESS");
                }
            }
        }


        /// <summary>
        /// These EDITDLG_ITEM_ADDRESS texts are a separate family from the EDITDLG_ADDRESS texts
        /// near the top. Neither set reads from or writes to the other.
        /// </summary>
        private string _EDITDLG_ITEM_ADDRESS_OFFICE = "";

        public string EDITDLG_ITEM_ADDRESS_OFFICE
        {
            get { return _EDITDLG_ITEM_ADDRESS_OFFICE; }
            set
            {
                if (_EDITDLG_ITEM_ADDRESS_OFFICE != value)
                {
                    _EDITDLG_ITEM_ADDRESS_OFFICE = value;
                    this.Notify("EDITDLG_ITEM_ADDRESS_OFFICE");
                }
            }
        }

        private string _EDITDLG_ITEM_ADDRESS_HOME = "";

        public string EDITDLG_ITEM_ADDRESS_HOME
        {
            get { return _EDITDLG_ITEM_ADDRESS_HOME; }
            set
            {
                if (_EDITDLG_ITEM_ADDRESS_HOME != value)
                {
                    _EDITDLG_ITEM_ADDRESS_HOME = value;
                    this.Notify("EDITDLG_ITEM_ADDRESS_HOME");
                }
            }
        }

        private string _EDITDLG_ITEM_ADDRESS_OTHER = "";

        public string EDITDLG_ITEM_ADDRESS_OTHER
        {
            get { return _EDITDLG_ITEM_ADDRESS_OTHER; }
            set
            {
                if (_EDITDLG_ITEM_ADDRESS_OTHER != value)
                {
                    _EDITDLG_ITEM_ADDRESS_OTHER = value;
                    this.Notify("EDITDLG_ITEM_ADDRESS_OTHER");
                }
            }
        }

        private string _EDITDLG_ITEM_EMAIL = "";

        public string EDITDLG_ITEM_EMAIL
        {
            get { return _EDITDLG_ITEM_EMAIL; }
            set
            {
                if (_EDITDLG_ITEM_EMAIL != value)
                {
                    _EDITDLG_ITEM_EMAIL = value;
                    this.Notify("EDITDLG_ITEM_EMAIL");
                }
            }
        }


        /// <summary>
        /// EDITDLG_ITEM_EMAIL and the numbered EMAIL1 to EMAIL3 are four separate fields. Assigning
        /// EMAIL leaves the numbered ones at whatever they held, which starts as "".
        /// </summary>
        private string _EDITDLG_ITEM_EMAIL1 = "";

        public string EDITDLG_ITEM_EMAIL1
        {
            get { return _EDITDLG_ITEM_EMAIL1; }
            set
            {
                if (_EDITDLG_ITEM_EMAIL1 != value)
                {
                    _EDITDLG_ITEM_EMAIL1 = value;
                    this.Notify("EDITDLG_ITEM_EMAIL1");
                }
            }
        }

        private string _EDITDLG_ITEM_EMAIL2 = "";

        public string EDITDLG_ITEM_EMAIL2
        {
            get { return _EDITDLG_ITEM_EMAIL2; }
            set
            {
                if (_EDITDLG_ITEM_EMAIL2 != value)
                {
                    _EDITDLG_ITEM_EMAIL2 = value;
                    this.Notify("EDITDLG_ITEM_EMAIL2");
                }
            }
        }

        private string _EDITDLG_ITEM_EMAIL3 = "";

        public string EDITDLG_ITEM_EMAIL3
        {
            get { return _EDITDLG_ITEM_EMAIL3; }
            set
            {
                if (_EDITDLG_ITEM_EMAIL3 != value)
                {
                    _EDITDLG_ITEM_EMAIL3 = value;
                    this.Notify("EDITDLG_ITEM_EMAIL3");
                }
            }
        }

        private string _EDITDLG_ITEM_WEB = "";

        public string EDITDLG_ITEM_WEB
        {
            get { return _EDITDLG_ITEM_WEB; }
            set
            {
                if (_EDITDLG_ITEM_WEB != value)
                {
                    _EDITDLG_ITEM_WEB = value;
                    this.Notify("EDITDLG_ITEM_WEB");
                }
            }
        }

        private string _EDITDLG_ITEM_NICK_NAME = "";

        public string EDITDLG_ITEM_NICK_NAME
        {
            get { return _EDITDLG_ITEM_NICK_NAME; }
            set
            {
                if (_EDITDLG_ITEM_NICK_NAME != value)
                {
                    _EDITDLG_ITEM_NICK_NAME = value;
                    this.Notify("EDITDLG_ITEM_NICK_NAME");
                }
            }
        }

        private string _EDITDLG_ITEM_SPOUSE = "";

        public string EDITDLG_ITEM_SPOUSE
        {
            get { return _EDITDLG_ITEM_SPOUSE; }
            set
            {
                if (_EDITDLG_ITEM_SPOUSE != value)
                {
                    _EDITDLG_ITEM_SPOUSE = value;
                    this.Notify("EDITDLG_ITEM_SPOUSE");
                }
            }
        }

        private string _EDITDLG_ITEM_BIRTHDAY = "";

        public string EDITDLG_ITEM_BIRTHDAY
        {
            get { return _EDITDLG_ITEM_BIRTHDAY; }
            set
            {
                if (_EDITDLG_ITEM_BIRTHDAY != value)
                {
                    _EDITDLG_ITEM_BIRTHDAY = value;
                    this.Notify("EDITDLG_ITEM_BIRTHDAY");
                }
            }
        }

        private string _EDITDLG_ITEM_ANNIVERSARY = "";

        public string EDITDLG_ITEM_ANNIVERSARY
        {
            get { return _EDITDLG_ITEM_ANNIVERSARY; }
            set
            {
                if (_EDITDLG_ITEM_ANNIVERSARY != value)
                {
                    _EDITDLG_ITEM_ANNIVERSARY = value;
                    this.Notify("EDITDLG_ITEM_ANNIVERSARY");
                }
            }
        }

        /// <summary>
        /// The year, month and day texts are three separate properties. Assigning all three raises
        /// three events in the order in which they are assigned, or fewer if any value is
        /// unchanged.
        /// </summary>
        private string _EDITDLG_ITEM_DATE_YEAR = "";

        public string EDITDLG_ITEM_DATE_YEAR
        {
            get { return _EDITDLG_ITEM_DATE_YEAR; }
            set
            {
                if (_EDITDLG_ITEM_DATE_YEAR != value)
                {
                    _EDITDLG_ITEM_DATE_YEAR = value;
                    this.Notify("EDITDLG_ITEM_DATE_YEAR");
                }
            }
        }

        private string _EDITDLG_ITEM_DATE_MONTH = "";

        public string EDITDLG_ITEM_DATE_MONTH
        {
            get { return _EDITDLG_ITEM_DATE_MONTH; }
            set
            {
                if (_EDITDLG_ITEM_DATE_MONTH != value)
                {
                    _EDITDLG_ITEM_DATE_MONTH = value;
                    this.Notify("EDITDLG_ITEM_DATE_MONTH");
                }
            }
        }

        private string _EDITDLG_ITEM_DATE_DAY = "";

        public string EDITDLG_ITEM_DATE_DAY
        {
            get { return _EDITDLG_ITEM_DATE_DAY; }
            set
            {
                if (_EDITDLG_ITEM_DATE_DAY != value)
                {
                    _EDITDLG_ITEM_DATE_DAY = value;
                    this.Notify("EDITDLG_ITEM_DATE_DAY");
                }
            }
        }

        /// <summary>
        /// The TYPE texts are not tied to the TELEPHONE, FAX or ADDRESS properties that share their
        /// suffixes. Each changes only when assigned directly.
        /// </summary>
        private string _EDITDLG_ITEM_TYPE_OFFICE = "";

        public string EDITDLG_ITEM_TYPE_OFFICE
        {
            get { return _EDITDLG_ITEM_TYPE_OFFICE; }
            set
            {
                if (_EDITDLG_ITEM_TYPE_OFFICE != value)
                {
                    _EDITDLG_ITEM_TYPE_OFFICE = value;
                    this.Notify("EDITDLG_ITEM_TYPE_OFFICE");
                }
            }
        }

        private string _EDITDLG_ITEM_TYPE_HOME = "";

        public string EDITDLG_ITEM_TYPE_HOME
        {
            get { return _EDITDLG_ITEM_TYPE_HOME; }
            set
            {
                if (_EDITDLG_ITEM_TYPE_HOME != value)
                {
                    _EDITDLG_ITEM_TYPE_HOME = value;
                    this.Notify("EDITDLG_ITEM_TYPE_HOME");
                }
            }
        }

        private string _EDITDLG_ITEM_TYPE_OTHER = "";

        public string EDITDLG_ITEM_TYPE_OTHER
        {
            get { return _EDITDLG_ITEM_TYPE_OTHER; }
            set
            {
                if (_EDITDLG_ITEM_TYPE_OTHER != value)
                {
                    _EDITDLG_ITEM_TYPE_OTHER = value;
                    this.Notify("EDITDLG_ITEM_TYPE_OTHER");
                }
            }
        }

        private string _EDITDLG_ITEM_TYPE_COMPANY_MAIN = "";

        public string EDITDLG_ITEM_TYPE_COMPANY_MAIN
        {
            get { return _EDITDLG_ITEM_TYPE_COMPANY_MAIN; }
            set
            {
                if (_EDITDLG_ITEM_TYPE_COMPANY_MAIN != value)
                {
                    _EDITDLG_ITEM_TYPE_COMPANY_MAIN = value;
                    this.Notify("EDITDLG_ITEM_TYPE_COMPANY_MAIN");
                }
            }
        }

        private string _EDITDLG_ITEM_TYPE_PRIMARY = "";

        public string EDITDLG_ITEM_TYPE_PRIMARY
        {
            get { return _EDITDLG_ITEM_TYPE_PRIMARY; }
            set
            {
                if (_EDITDLG_ITEM_TYPE_PRIMARY != value)
                {
                    _EDITDLG_ITEM_TYPE_PRIMARY = value;
                    this.Notify("EDITDLG_ITEM_TYPE_PRIMARY");
                }
            }
        }

        /// <summary>
        /// The EDITDLG_MENU texts are stored as given. EDITDLG_MENU_CAPITAL and MAIN_CAPITAL stay
        /// independent even when assigned the same text.
        /// </summary>
        private string _EDITDLG_MENU_CLEAN = "";

        public string EDITDLG_MENU_CLEAN
        {
            get { return _EDITDLG_MENU_CLEAN; }
            set
            {
                if (_EDITDLG_MENU_CLEAN != value)
                {
                    _EDITDLG_MENU_CLEAN = value;
                    this.Notify("EDITDLG_MENU_CLEAN");
                }
            }
        }

        private string _EDITDLG_MENU_CAPITAL = "";

        public string EDITDLG_MENU_CAPITAL
        {
            get { return _EDITDLG_MENU_CAPITAL; }
            set
            {
                if (_EDITDLG_MENU_CAPITAL != value)
                {
                    _EDITDLG_MENU_CAPITAL = value;
                    this.Notify("EDITDLG_MENU_CAPITAL");
                }
            }
        }

        private string _EDITDLG_MENU_SET_FIRST = "";

        public string EDITDLG_MENU_SET_FIRST
        {
            get { return _EDITDLG_MENU_SET_FIRST; }
            set
            {
                if (_EDITDLG_MENU_SET_FIRST != value)
                {
                    _EDITDLG_MENU_SET_FIRST = value;
                    this.Notify("EDITDLG_MENU_SET_FIRST");
                }
            }
        }

        private string _EDITDLG_MENU_EXCHANGE = "";

        public string EDITDLG_MENU_EXCHANGE
        {
            get { return _EDITDLG_MENU_EXCHANGE; }
            set
            {
                if (_EDITDLG_MENU_EXCHANGE != value)
                {
                    _EDITDLG_MENU_EXCHANGE = value;
                    this.Notify("EDITDLG_MENU_EXCHANGE");
                }
            }
        }

        /// <summary>
        /// Message texts are handed out exactly as stored. Nothing in the getter or setter formats
        /// the string or inserts values into it.
        /// </summary>
        private string _MSG_REFRAME_ASK = "";

        public string MSG_REFRAME_ASK
        {
            get { return _MSG_REFRAME_ASK; }
            set
            {
                if (_MSG_REFRAME_ASK != value)
                {
                    _MSG_REFRAME_ASK = value;
                    this.Notify("MSG_REFRAME_ASK");
                }
            }
        }

        private string _MSG_DELETEIMAGE_ASK = "";

        public string MSG_DELETEIMAGE_ASK
        {
            get { return _MSG_DELETEIMAGE_ASK; }
            set
            {
                if (_MSG_DELETEIMAGE_ASK != value)
                {
                    _MSG_DELETEIMAGE_ASK = value;
                    this.Notify("MSG_DELETEIMAGE_ASK");
                }
            }
        }

        /// <summary>
        /// EDITDLG_TOOLBAR_FINISH and EDITDLG_TOOLBAR_CANCEL are separate from CONFIRM and CANCEL
        /// above. A caller that wants them to match has to assign each pair itself.
        /// </summary>
        private string _EDITDLG_TOOLBAR_FINISH = "";

        public string EDITDLG_TOOLBAR_FINISH
        {
            get { return _EDITDLG_TOOLBAR_FINISH; }
            set
            {
                if (_EDITDLG_TOOLBAR_FINISH != value)
                {
                    _EDITDLG_TOOLBAR_FINISH = value;
                    this.Notify("EDITDLG_TOOLBAR_FINISH");
                }
            }
        }

        private string _EDITDLG_TOOLBAR_CANCEL = "";

        public string EDITDLG_TOOLBAR_CANCEL
        {
            get { return _EDITDLG_TOOLBAR_CANCEL; }
            set
            {
                if (_EDITDLG_TOOLBAR_CANCEL != value)
                {
                    _EDITDLG_TOOLBAR_CANCEL = value;
                    this.Notify("EDITDLG_TOOLBAR_CANCEL");
                }
            }
        }

        private string _MSG_RECOG_AGAIN_ASK = "";

        public string MSG_RECOG_AGAIN_ASK
        {
            get { return _MSG_RECOG_AGAIN_ASK; }
            set
            {
                if (_MSG_RECOG_AGAIN_ASK != value)
                {
                    _MSG_RECOG_AGAIN_ASK = value;
                    this.Notify("MSG_RECOG_AGAIN_ASK");
                }
            }
        }

        /// <summary>
        /// Starts at a pack URI in relative form, "/WCExpress;component/…", which WPF resolves to a
        /// resource compiled into the WCExpress assembly. Unlike the texts, this property is never
        /// empty at start, so a bound image has a picture before any assignment.
        /// </summary>
        private string _FRONT_TABITEM_IMAGE_PATH = @"/WCExpress;component/Images/名片F面-無圖.png";

        public string FRONT_TABITEM_IMAGE_PATH
        {
            get { return _FRONT_TABITEM_IMAGE_PATH; }
            set
            {
                // The setter stores any path without checking that it exists. When a bound Image
                // converts the string to an image source, a path naming no resource leaves that
                // image without a picture.
                if (_FRONT_TABITEM_IMAGE_PATH != value)
                {
                    _FRONT_TABITEM_IMAGE_PATH = value;
                    this.Notify("FRONT_TABITEM_IMAGE_PATH");
                }
            }
        }

        /// <summary>
        /// The @ prefix makes no difference here because the literal holds no backslashes. It
        /// equals the string Clear assigns, so a Clear on an untouched object finds the value
        /// unchanged and raises no event.
        /// </summary>
        private string _BACK_TABITEM_IMAGE_PATH = @"/WCExpress;component/Images/名片B面-無圖.png";

        public string BACK_TABITEM_IMAGE_PATH
        {
            get { return _BACK_TABITEM_IMAGE_PATH; }
            set
            {
                if (_BACK_TABITEM_IMAGE_PATH != value)
                {
                    _BACK_TABITEM_IMAGE_PATH = value;
                    this.Notify("BACK_TABITEM_IMAGE_PATH");
                }
            }
        }

        /// <summary>
        /// Restores both image paths by assigning through their setters, front first and then back,
        /// so each raises its own event only if its path had changed. Example: if the front path
        /// was set to another picture and the back was left at its default, Clear raises exactly
        /// one event, named FRONT_TABITEM_IMAGE_PATH. No text property is touched. These literals
        /// must stay equal to the field initializers above, or a fresh object and a cleared one
        /// would show different pictures.
        /// </summary>
        public void Clear()
        {
            // Going through the property rather than the field is what makes bound tab images
            // reread the path. Writing _FRONT_TABITEM_IMAGE_PATH directly would change the value
            // without any event.
            FRONT_TABITEM_IMAGE_PATH = "/WCExpress;component/Images/名片F面-無圖.png";
            BACK_TABITEM_IMAGE_PATH = "/WCExpress;component/Images/名片B面-無圖.png";
        }
    }
}
