/*
 * Keeps one set of contact-card values as bindable state: each property stores one value in its
 * own backing field and, only when the new value differs from the stored one, calls Notify so
 * bound controls re-read it. Strings start empty, the two DateTime values start at zero ticks, and
 * the character-set values start at their type's default. Clear assigns almost every property
 * through its setter in one pass, so it resets the values and sends one notification for each
 * value that actually changed. No property reads or writes another, so a combined form and its
 * split form (a full address and its street, city and zip, or a Birthday date and its year, month
 * and day strings) match only when callers set both.
 */
using System;
using System.ComponentModel;
using MiriVio;

namespace GlobalObj
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once CheckNamespace
    class Global : INotifyPropertyChanged
    {

        /// <summary>
        /// Notify raises this event synchronously on the thread that ran the setter. A WPF binding
        /// subscribes here and re-reads the property whose name arrives in the event arguments.
        /// Every handler has therefore finished before the setter returns.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with this instance as sender and propName as the changed
        /// property. Being protected, a derived class can report its own properties through it. The
        /// name passes through unchecked, so it must match the property name exactly; with a
        /// misspelled name, no error occurs and bound controls keep showing the old value.
        /// </summary>
        protected void Notify(String propName)
        {
            // With no subscriber the event field is null, and invoking it would throw
            // NullReferenceException. This check makes a setter on an unbound instance a plain
            // assignment. The field is read twice, so a handler removed on another thread between
            // the test and the call could still leave it null.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// A status text kept beside the contact values. Clear never assigns it, so a message set
        /// before Clear is still there, and still shown by its binding, afterwards.
        /// </summary>
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                // For strings, != compares contents, not references. Assigning "abc" over "abc"
                // stores nothing and raises nothing. When a two-way binding writes back the text
                // it just read, no second notification follows, so no loop starts.
                if (this._Message != value)
                {
                    // The value is stored before Notify runs. A handler that reads Message inside
                    // the event therefore gets the new text; swapping these two lines would hand
                    // handlers the old value.
                    _Message = value;
                    this.Notify("Message");
                }
            }
        }
        /// <summary>
        /// Starts as empty rather than null, so a bound text box shows nothing at first instead of
        /// relying on how the binding renders null.
        /// </summary>
        private String _Message = "";

        /// <summary>
        /// The primary full name. Nothing here splits it into OutlookFirstName and OutlookLastName
        /// or joins those two into it; the three are set and announced independently.
        /// </summary>
        public string OutlookFullName
        {
            get { return _OutlookFullName; }
            set
            {
                // Setting null passes this test ("" differs from null), so the field becomes null,
                // one notification goes out, and the getter then returns null. A second null
                // assignment is ignored, because null equals null.
                if (_OutlookFullName != value)
                {
                    _OutlookFullName = value;
                    // Each setter passes its own name as a literal. If the property is renamed,
                    // this string must be renamed too, or bindings stop refreshing while
                    // everything still compiles.
                    Notify("OutlookFullName");
                }

            }
        }
        /// <summary>
        /// Empty is also what Clear writes, so a fresh instance and a cleared one read the same.
        /// </summary>
        private string _OutlookFullName ="";

        /// <summary>
        /// The first and last names are stored independently of each other and of OutlookFullName.
        /// Setting the first name to "Ann" leaves OutlookFullName exactly as it was.
        /// </summary>
        public string OutlookFirstName
        {
            get { return _OutlookFirstName; }
            set
            {
                if (_OutlookFirstName != value)
                {
                    _OutlookFirstName = value;
                    Notify("OutlookFirstName");
                }

            }
        }
        private string _OutlookFirstName = "";

        /// <summary>
        /// As with the first name, no ordering or combining rule applies. The last name may be set
        /// before, after or without the first name.
        /// </summary>
        public string OutlookLastName
        {
            get { return _OutlookLastName; }
            set
            {
                if (_OutlookLastName != value)
                {
                    _OutlookLastName = value;
                    Notify("OutlookLastName");
                }

            }
        }
        private string _OutlookLastName = "";

        /// <summary>
        /// A single primary slot each for position, company and department. The numbered
        /// NotUsePosition, NotUseCompany and NotUseDepartment slots further down are separate
        /// fields; a value moves between a slot and its primary property only when a caller copies
        /// it.
        /// </summary>
        public string OutlookPosition
        {
            get { return _OutlookPosition; }
            set
            {
                if (_OutlookPosition != value)
                {
                    _OutlookPosition = value;
                    Notify("OutlookPosition");
                }

            }
        }
        private string _OutlookPosition = "";
        
        /// <summary>
        /// Company name as free text. The comparison is case-sensitive, so changing "acme" to
        /// "Acme" counts as a change and is announced.
        /// </summary>
        public string OutlookCompany
        {
            get { return _OutlookCompany; }
            set
            {
                if (_OutlookCompany != value)
                {
                    _OutlookCompany = value;
                    Notify("OutlookCompany");
                }

            }
        }
        private string _OutlookCompany = "";

        /// <summary>
        /// Department text, with the same change test as the other primary text fields.
        /// </summary>
        public string OutlookDepartment
        {
            get { return _OutlookDepartment; }
            set
            {
                if (_OutlookDepartment != value)
                {
                    _OutlookDepartment = value;
                    Notify("OutlookDepartment");
                }

            }
        }
        private string _OutlookDepartment = "";

        /// <summary>
        /// Phone values are free text with no format check. "12-34" and "1234" are different
        /// strings, so replacing one with the other stores the new text and raises a notification
        /// even if both denote the same number.
        /// </summary>
        public string OutlookOffice_TEL1
        {
            get { return _OutlookOffice_TEL1; }
            set
            {
                if (_OutlookOffice_TEL1 != value)
                {
                    _OutlookOffice_TEL1 = value;
                    Notify("OutlookOffice_TEL1");
                }

            }
        }
        private string _OutlookOffice_TEL1 = "";

        /// <summary>
        /// The second office phone is independent of the first. Setting TEL2 while TEL1 is empty
        /// leaves TEL1 empty; nothing shifts values up to fill gaps.
        /// </summary>
        public string OutlookOffice_TEL2
        {
            get { return _OutlookOffice_TEL2; }
            set
            {
                if (_OutlookOffice_TEL2 != value)
                {
                    _OutlookOffice_TEL2 = value;
                    Notify("OutlookOffice_TEL2");
                }

            }
        }
        private string _OutlookOffice_TEL2 = "";

        /// <summary>
        /// The home phone pair follows the same independent, numbered pattern as the office pair.
        /// </summary>
        public string OutlookHome_TEL1
        {
            get { return _OutlookHome_TEL1; }
            set
            {
                if (_OutlookHome_TEL1 != value)
                {
                    _OutlookHome_TEL1 = value;
                    Notify("OutlookHome_TEL1");
                }

            }
        }
        private string _OutlookHome_TEL1 = "";

        /// <summary>
        /// Second home phone. It is never derived from OutlookHome_TEL1 and never copied into it.
        /// </summary>
        public string OutlookHome_TEL2
        {
            get { return _OutlookHome_TEL2; }
            set
            {
                if (_OutlookHome_TEL2 != value)
                {
                    _OutlookHome_TEL2 = value;
                    Notify("OutlookHome_TEL2");
                }

            }
        }
        private string _OutlookHome_TEL2 = "";

        /// <summary>
        /// A single slot for a phone that fits none of the office, home or mobile categories.
        /// </summary>
        public string OutlookOther_TEL
        {
            get { return _OutlookOther_TEL; }
            set
            {
                if (_OutlookOther_TEL != value)
                {
                    _OutlookOther_TEL = value;
                    Notify("OutlookOther_TEL");
                }

            }
        }
        private string _OutlookOther_TEL = "";

        /// <summary>
        /// Company main number. It is stored apart from OutlookOffice_TEL1 and OutlookOffice_TEL2,
        /// so the same digits may sit in several of these slots at once.
        /// </summary>
        public string OutlookCompany_Main_TEL
        {
            get { return _OutlookCompany_Main_TEL; }
            set
            {
                if (_OutlookCompany_Main_TEL != value)
                {
                    _OutlookCompany_Main_TEL = value;
                    Notify("OutlookCompany_Main_TEL");
                }

            }

        }
        private string _OutlookCompany_Main_TEL = "";

        /// <summary>
        /// The primary phone is its own field, not a pointer to one of the others. Changing
        /// OutlookOffice_TEL1 does not change this value, even when both held the same text.
        /// </summary>
        public string OutlookPrimary_TEL
        {
            get { return _OutlookPrimary_TEL; }
            set
            {
                if (_OutlookPrimary_TEL != value)
                {
                    _OutlookPrimary_TEL = value;
                    Notify("OutlookPrimary_TEL");
                }
            }
        }
        private string _OutlookPrimary_TEL = "";

        /// <summary>
        /// Fax numbers for office, home and other, each stored as plain text with the same change
        /// test as the phone fields.
        /// </summary>
        public string OutlookOffice_FAX
        {
            get { return _OutlookOffice_FAX; }
            set
            {
                if (_OutlookOffice_FAX != value)
                {
                    _OutlookOffice_FAX = value;
                    Notify("OutlookOffice_FAX");
                }

            }
        }
        private string _OutlookOffice_FAX = "";

        /// <summary>
        /// Home fax. It is set and cleared on its own, like the office fax.
        /// </summary>
        public string OutlookHome_FAX
        {
            get { return _OutlookHome_FAX; }
            set
            {
                if (_OutlookHome_FAX != value)
                {
                    _OutlookHome_FAX = value;
                    Notify("OutlookHome_FAX");
                }

            }
        }
        private string _OutlookHome_FAX = "";

        /// <summary>
        /// Other fax. No cross-check with the other two fax slots is made, so duplicates are kept.
        /// </summary>
        public string OutlookOther_FAX
        {
            get { return _OutlookOther_FAX; }
            set
            {
                if (_OutlookOther_FAX != value)
                {
                    _OutlookOther_FAX = value;
                    Notify("OutlookOther_FAX");
                }

            }
        }
        private string _OutlookOther_FAX = "";

        /// <summary>
        /// Mobile and pager numbers are single free-text slots. Clear resets both to empty.
        /// </summary>
        public string OutlookMobile
        {
            get { return _OutlookMobile; }
            set
            {
                if (_OutlookMobile != value)
                {
                    _OutlookMobile = value;
                    Notify("OutlookMobile");
                }

            }
        }
        private string _OutlookMobile = "";

        /// <summary>
        /// Pager number, handled like the mobile number.
        /// </summary>
        public string OutlookPager
        {
            get { return _OutlookPager; }
            set
            {
                if (_OutlookPager != value)
                {
                    _OutlookPager = value;
                    Notify("OutlookPager");
                }

            }
        }
        private string _OutlookPager = "";

        /// <summary>
        /// The office address as one combined text. It is not built from, and not split into,
        /// OutlookOffice_Address_Street, City, State, Zip and Country further down. A caller that
        /// changes one form must update the other if the two are meant to match.
        /// </summary>
        public string OutlookOffice_Address
        {
            get { return _OutlookOffice_Address; }
            set
            {
                if (_OutlookOffice_Address != value)
                {
                    _OutlookOffice_Address = value;
                    Notify("OutlookOffice_Address");
                }

            }
        }
        private string _OutlookOffice_Address = "";

        /// <summary>
        /// Records which character set the office address text is in. The setter uses the type's !=
        /// operator, so assigning the value already stored raises nothing.
        /// </summary>
        public WCUI_CharSet OutlookOffice_Address_CharSet
        {
            get { return _OutlookOffice_Address_CharSet; }
            set
            {
                if (_OutlookOffice_Address_CharSet != value)
                {
                    _OutlookOffice_Address_CharSet = value;
                    Notify("OutlookOffice_Address_CharSet");
                }

            }
        }
        /// <summary>
        /// Has no initializer, so it starts at WCUI_CharSet's default value. Clear writes
        /// WCUI_CharSet.None, so a fresh and a cleared instance match here only when None is that
        /// default.
        /// </summary>
        private WCUI_CharSet _OutlookOffice_Address_CharSet;

        /// <summary>
        /// Combined home address text. Like the office address, it is independent of its split
        /// parts and of OutlookHome_Address_CharSet further down.
        /// </summary>
        public string OutlookHome_Address
        {
            get { return _OutlookHome_Address; }
            set
            {
                if (_OutlookHome_Address != value)
                {
                    _OutlookHome_Address = value;
                    Notify("OutlookHome_Address");
                }

            }
        }
        private string _OutlookHome_Address = "";

        /// <summary>
        /// Combined text for the other address, independent of OutlookOther_Address_Street and the
        /// rest of its split parts.
        /// </summary>
        public string OutlookOther_Address
        {
            get { return _OutlookOther_Address; }
            set
            {
                if (_OutlookOther_Address != value)
                {
                    _OutlookOther_Address = value;
                    Notify("OutlookOther_Address");
                }
            }
        }
        private string _OutlookOther_Address = "";

        /// <summary>
        /// Up to three e-mail addresses, each in its own slot with no format check. A value without
        /// "@" is stored and announced like any other text.
        /// </summary>
        public string OutlookOffice_Email1
        {
            get { return _OutlookOffice_Email1; }
            set
            {
                if (_OutlookOffice_Email1 != value)
                {
                    _OutlookOffice_Email1 = value;
                    Notify("OutlookOffice_Email1");
                }

            }
        }
        private string _OutlookOffice_Email1 = "";

        /// <summary>
        /// Second e-mail. Setting it does not require, or fill, the first slot.
        /// </summary>
        public string OutlookOffice_Email2
        {
            get { return _OutlookOffice_Email2; }
            set
            {
                if (_OutlookOffice_Email2 != value)
                {
                    _OutlookOffice_Email2 = value;
                    Notify("OutlookOffice_Email2");
                }

            }
        }
        private string _OutlookOffice_Email2 = "";

        /// <summary>
        /// Third e-mail slot, handled the same way.
        /// </summary>
        public string OutlookOffice_Email3
        {
            get { return _OutlookOffice_Email3; }
            set
            {
                if (_OutlookOffice_Email3 != value)
                {
                    _OutlookOffice_Email3 = value;
                    Notify("OutlookOffice_Email3");
                }

            }
        }
        private string _OutlookOffice_Email3 = "";

        public string OutlookOffice_Web
        {
            get { return _OutlookOffice_Web; }
            set
            {
                if (_OutlookOffice_Web != value)
                {
                    _OutlookOffice_Web = value;
                    Notify("OutlookOffice_Web");
                }

            }
        }
        private string _OutlookOffice_Web = "";

        /// <summary>
        /// Three numbered full-name slots beside the primary OutlookFullName. Each is compared,
        /// stored and announced on its own, and Clear empties all three.
        /// </summary>
        public string NotUseFullName1
        {
            get { return _NotUseFullName1; }
            set
            {
                if (_NotUseFullName1 != value)
                {
                    _NotUseFullName1 = value;
                    Notify("NotUseFullName1");
                }

            }
        }
        private string _NotUseFullName1 = "";

        /// <summary>
        /// Second full-name slot. Numbering carries no order rule, so slot 2 may hold text while
        /// slot 1 is empty.
        /// </summary>
        public string NotUseFullName2
        {
            get { return _NotUseFullName2; }
            set
            {
                if (_NotUseFullName2 != value)
                {
                    _NotUseFullName2 = value;
                    Notify("NotUseFullName2");
                }

            }
        }
        private string _NotUseFullName2 = "";

        /// <summary>
        /// Third full-name slot, the last of the three that Clear resets.
        /// </summary>
        public string NotUseFullName3
        {
            get { return _NotUseFullName3; }
            set
            {
                if (_NotUseFullName3 != value)
                {
                    _NotUseFullName3 = value;
                    Notify("NotUseFullName3");
                }

            }
        }
        private string _NotUseFullName3 = "";

        /// <summary>
        /// Numbered first-name slots. Slot 1 here has no link to OutlookFirstName, and no link to
        /// NotUseFullName1 with the same number.
        /// </summary>
        public string NotUseFirstName1
        {
            get { return _NotUseFirstName1; }
            set
            {
                if (_NotUseFirstName1 != value)
                {
                    _NotUseFirstName1 = value;
                    Notify("NotUseFirstName1");
                }

            }
        }
        private string _NotUseFirstName1 = "";

        /// <summary>
        /// Second first-name slot, independent of the first.
        /// </summary>
        public string NotUseFirstName2
        {
            get { return _NotUseFirstName2; }
            set
            {
                if (_NotUseFirstName2 != value)
                {
                    _NotUseFirstName2 = value;
                    Notify("NotUseFirstName2");
                }

            }
        }
        private string _NotUseFirstName2 = "";

        /// <summary>
        /// Third first-name slot. Clear empties slots 1 to 3.
        /// </summary>
        public string NotUseFirstName3
        {
            get { return _NotUseFirstName3; }
            set
            {
                if (_NotUseFirstName3 != value)
                {
                    _NotUseFirstName3 = value;
                    Notify("NotUseFirstName3");
                }

            }
        }
        private string _NotUseFirstName3 = "";

        /// <summary>
        /// Numbered last-name slots, three in all, handled like the first-name slots.
        /// </summary>
        public string NotUseLastName1
        {
            get { return _NotUseLastName1; }
            set
            {
                if (_NotUseLastName1 != value)
                {
                    _NotUseLastName1 = value;
                    Notify("NotUseLastName1");
                }

            }
        }
        private string _NotUseLastName1 = "";

        /// <summary>
        /// Second last-name slot.
        /// </summary>
        public string NotUseLastName2
        {
            get { return _NotUseLastName2; }
            set
            {
                if (_NotUseLastName2 != value)
                {
                    _NotUseLastName2 = value;
                    Notify("NotUseLastName2");
                }

            }
        }
        private string _NotUseLastName2 = "";

        /// <summary>
        /// Third last-name slot. It is reset with the other two in Clear.
        /// </summary>
        public string NotUseLastName3
        {
            get { return _NotUseLastName3; }
            set
            {
                if (_NotUseLastName3 != value)
                {
                    _NotUseLastName3 = value;
                    Notify("NotUseLastName3");
                }

            }
        }
        private string _NotUseLastName3 = "";

        /// <summary>
        /// Numbered position slots beside the single OutlookPosition. Each one raises only its own
        /// name when it changes, so a binding to slot 1 is not refreshed when slot 2 changes.
        /// </summary>
        public string NotUsePosition1
        {
            get { return _NotUsePosition1; }
            set
            {
                if (_NotUsePosition1 != value)
                {
                    _NotUsePosition1 = value;
                    Notify("NotUsePosition1");
                }

            }
        }
        private string _NotUsePosition1 = "";

        /// <summary>
        /// Second position slot.
        /// </summary>
        public string NotUsePosition2
        {
            get { return _NotUsePosition2; }
            set
            {
                if (_NotUsePosition2 != value)
                {
                    _NotUsePosition2 = value;
                    Notify("NotUsePosition2");
                }

            }
        }
        private string _NotUsePosition2 = "";

        /// <summary>
        /// Third position slot.
        /// </summary>
        public string NotUsePosition3
        {
            get { return _NotUsePosition3; }
            set
            {
                if (_NotUsePosition3 != value)
                {
                    _NotUsePosition3 = value;
                    Notify("NotUsePosition3");
                }

            }
        }
        private string _NotUsePosition3 = "";

        /// <summary>
        /// Fourth position slot.
        /// </summary>
        public string NotUsePosition4
        {
            get { return _NotUsePosition4; }
            set
            {
                if (_NotUsePosition4 != value)
                {
                    _NotUsePosition4 = value;
                    Notify("NotUsePosition4");
                }

            }
        }
        private string _NotUsePosition4 = "";

        /// <summary>
        /// Fifth position slot.
        /// </summary>
        public string NotUsePosition5
        {
            get { return _NotUsePosition5; }
            set
            {
                if (_NotUsePosition5 != value)
                {
                    _NotUsePosition5 = value;
                    Notify("NotUsePosition5");
                }

            }
        }
        private string _NotUsePosition5 = "";

        /// <summary>
        /// Sixth position slot. It follows the same store-then-notify pattern as the other five.
        /// </summary>
        public string NotUsePosition6
        {
            get { return _NotUsePosition6; }
            set
            {
                if (_NotUsePosition6 != value)
                {
                    _NotUsePosition6 = value;
                    Notify("NotUsePosition6");
                }

            }
        }
        private string _NotUsePosition6 = "";

        /// <summary>
        /// Five numbered company slots beside the single OutlookCompany. Clear resets all five.
        /// </summary>
        public string NotUseCompany1
        {
            get { return _NotUseCompany1; }
            set
            {
                if (_NotUseCompany1 != value)
                {
                    _NotUseCompany1 = value;
                    Notify("NotUseCompany1");
                }

            }
        }
        private string _NotUseCompany1 = "";

        /// <summary>
        /// Second company slot.
        /// </summary>
        public string NotUseCompany2
        {
            get { return _NotUseCompany2; }
            set
            {
                if (_NotUseCompany2 != value)
                {
                    _NotUseCompany2 = value;
                    Notify("NotUseCompany2");
                }

            }
        }
        private string _NotUseCompany2 = "";

        /// <summary>
        /// Third company slot.
        /// </summary>
        public string NotUseCompany3
        {
            get { return _NotUseCompany3; }
            set
            {
                if (_NotUseCompany3 != value)
                {
                    _NotUseCompany3 = value;
                    Notify("NotUseCompany3");
                }

            }
        }
        private string _NotUseCompany3 = "";

        /// <summary>
        /// Fourth company slot.
        /// </summary>
        public string NotUseCompany4
        {
            get { return _NotUseCompany4; }
            set
            {
                if (_NotUseCompany4 != value)
                {
                    _NotUseCompany4 = value;
                    Notify("NotUseCompany4");
                }

            }
        }
        private string _NotUseCompany4 = "";

        /// <summary>
        /// Fifth and last company slot.
        /// </summary>
        public string NotUseCompany5
        {
            get { return _NotUseCompany5; }
            set
            {
                if (_NotUseCompany5 != value)
                {
                    _NotUseCompany5 = value;
                    Notify("NotUseCompany5");
                }

            }
        }
        private string _NotUseCompany5 = "";

        /// <summary>
        /// Five numbered department slots, parallel to the company slots but not tied to them.
        /// Company slot 2 and department slot 2 may be filled independently.
        /// </summary>
        public string NotUseDepartment1
        {
            get { return _NotUseDepartment1; }
            set
            {
                if (_NotUseDepartment1 != value)
                {
                    _NotUseDepartment1 = value;
                    Notify("NotUseDepartment1");
                }

            }
        }
        private string _NotUseDepartment1 = "";

        /// <summary>
        /// Second department slot.
        /// </summary>
        public string NotUseDepartment2
        {
            get { return _NotUseDepartment2; }
            set
            {
                if (_NotUseDepartment2 != value)
                {
                    _NotUseDepartment2 = value;
                    Notify("NotUseDepartment2");
                }

            }
        }
        private string _NotUseDepartment2 = "";

        /// <summary>
        /// Third department slot.
        /// </summary>
        public string NotUseDepartment3
        {
            get { return _NotUseDepartment3; }
            set
            {
                if (_NotUseDepartment3 != value)
                {
                    _NotUseDepartment3 = value;
                    Notify("NotUseDepartment3");
                }

            }
        }
        private string _NotUseDepartment3 = "";

        /// <summary>
        /// Fourth department slot.
        /// </summary>
        public string NotUseDepartment4
        {
            get { return _NotUseDepartment4; }
            set
            {
                if (_NotUseDepartment4 != value)
                {
                    _NotUseDepartment4 = value;
                    Notify("NotUseDepartment4");
                }

            }
        }
        private string _NotUseDepartment4 = "";

        /// <summary>
        /// Fifth department slot. It is reset together with slots 1 to 4 in Clear.
        /// </summary>
        public string NotUseDepartment5
        {
            get { return _NotUseDepartment5; }
            set
            {
                if (_NotUseDepartment5 != value)
                {
                    _NotUseDepartment5 = value;
                    Notify("NotUseDepartment5");
                }

            }
        }
        private string _NotUseDepartment5 = "";

        /// <summary>
        /// The first of fourteen numbered office phone slots. Each one is stored and announced on
        /// its own, and filling slot 3 does not require slots 1 or 2 to hold anything.
        /// </summary>
        public string NotUseOffice_Tel1
        {
            get { return _NotUseOffice_Tel1; }
            set
            {
                if (_NotUseOffice_Tel1 != value)
                {
                    _NotUseOffice_Tel1 = value;
                    Notify("NotUseOffice_Tel1");
                }

            }
        }
        private string _NotUseOffice_Tel1 = "";

        /// <summary>
        /// Second office phone slot.
        /// </summary>
        public string NotUseOffice_Tel2
        {
            get { return _NotUseOffice_Tel2; }
            set
            {
                if (_NotUseOffice_Tel2 != value)
                {
                    _NotUseOffice_Tel2 = value;
                    Notify("NotUseOffice_Tel2");
                }
            }
        }
        private string _NotUseOffice_Tel2 = "";

        /// <summary>
        /// Third office phone slot.
        /// </summary>
        public string NotUseOffice_Tel3
        {
            get { return _NotUseOffice_Tel3; }
            set
            {
                if (_NotUseOffice_Tel3 != value)
                {
                    _NotUseOffice_Tel3 = value;
                    Notify("NotUseOffice_Tel3");
                }

            }
        }
        private string _NotUseOffice_Tel3 = "";

        /// <summary>
        /// Fourth office phone slot.
        /// </summary>
        public string NotUseOffice_Tel4
        {
            get { return _NotUseOffice_Tel4; }
            set
            {
                if (_NotUseOffice_Tel4 != value)
                {
                    _NotUseOffice_Tel4 = value;
                    Notify("NotUseOffice_Tel4");
                }

            }
        }
        private string _NotUseOffice_Tel4 = "";

        /// <summary>
        /// Fifth office phone slot. Same pattern as its neighbours.
        /// </summary>
        public string NotUseOffice_Tel5
        {
            get { return _NotUseOffice_Tel5; }
            set
            {
                if (_NotUseOffice_Tel5 != value)
                {

                    _NotUseOffice_Tel5 = value;
                    Notify("NotUseOffice_Tel5");
                }
            }
        }
        private string _NotUseOffice_Tel5 = "";

        /// <summary>
        /// Sixth office phone slot.
        /// </summary>
        public string NotUseOffice_Tel6
        {
            get { return _NotUseOffice_Tel6; }
            set
            {
                if (_NotUseOffice_Tel6 != value)
                {
                    _NotUseOffice_Tel6 = value;
                    Notify("NotUseOffice_Tel6");
                }

            }
        }
        private string _NotUseOffice_Tel6 = "";

        /// <summary>
        /// Seventh office phone slot.
        /// </summary>
        public string NotUseOffice_Tel7
        {
            get { return _NotUseOffice_Tel7; }
            set
            {
                if (_NotUseOffice_Tel7 != value)
                {
                    _NotUseOffice_Tel7 = value;
                    Notify("NotUseOffice_Tel7");
                }

            }
        }
        private string _NotUseOffice_Tel7 = "";

        /// <summary>
        /// Eighth office phone slot.
        /// </summary>
        public string NotUseOffice_Tel8
        {
            get { return _NotUseOffice_Tel8; }
            set
            {
                if (_NotUseOffice_Tel8 != value)
                {
                    _NotUseOffice_Tel8 = value;
                    Notify("NotUseOffice_Tel8");
                }

            }
        }
        private string _NotUseOffice_Tel8 = "";

        /// <summary>
        /// Ninth office phone slot.
        /// </summary>
        public string NotUseOffice_Tel9
        {
            get { return _NotUseOffice_Tel9; }
            set
            {
                if (_NotUseOffice_Tel9 != value)
                {
                    _NotUseOffice_Tel9 = value;
                    Notify("NotUseOffice_Tel9");
                }

            }
        }
        private string _NotUseOffice_Tel9 = "";

        /// <summary>
        /// Tenth office phone slot. Its notification name is "NotUseOffice_Tel10", so the digits
        /// must be written out in full, not padded.
        /// </summary>
        public string NotUseOffice_Tel10
        {
            get { return _NotUseOffice_Tel10; }
            set
            {
                if (_NotUseOffice_Tel10 != value)
                {
                    _NotUseOffice_Tel10 = value;
                    Notify("NotUseOffice_Tel10");
                }

            }
        }
        private string _NotUseOffice_Tel10 = "";

        /// <summary>
        /// Eleventh office phone slot.
        /// </summary>
        public string NotUseOffice_Tel11
        {
            get { return _NotUseOffice_Tel11; }
            set
            {
                if (_NotUseOffice_Tel11 != value)
                {
                    _NotUseOffice_Tel11 = value;
                    Notify("NotUseOffice_Tel11");
                }
            }
        }
        private string _NotUseOffice_Tel11 = "";

        /// <summary>
        /// Twelfth office phone slot.
        /// </summary>
        public string NotUseOffice_Tel12
        {
            get { return _NotUseOffice_Tel12; }
            set
            {
                if (_NotUseOffice_Tel12 != value)
                {
                    _NotUseOffice_Tel12 = value;
                    Notify("NotUseOffice_Tel12");
                }

            }
        }
        private string _NotUseOffice_Tel12 = "";

        /// <summary>
        /// Thirteenth office phone slot.
        /// </summary>
        public string NotUseOffice_Tel13
        {
            get { return _NotUseOffice_Tel13; }
            set
            {
                if (_NotUseOffice_Tel13 != value)
                {
                    _NotUseOffice_Tel13 = value;
                    Notify("NotUseOffice_Tel13");
                }

            }
        }
        private string _NotUseOffice_Tel13 = "";

        /// <summary>
        /// Fourteenth and highest office phone slot. No slot beyond this number exists, so a
        /// fifteenth value has nowhere to go on this object.
        /// </summary>
        public string NotUseOffice_Tel14
        {
            get { return _NotUseOffice_Tel14; }
            set
            {
                if (_NotUseOffice_Tel14 != value)
                {
                    _NotUseOffice_Tel14 = value;
                    Notify("NotUseOffice_Tel14");
                }

            }
        }
        private string _NotUseOffice_Tel14 = "";

        /// <summary>
        /// Single fax slot in the numbered set, separate from OutlookOffice_FAX.
        /// </summary>
        public string NotUseOffice_FAX

        {
            get { return _NotUseOffice_FAX; }
            set
            {
                if (_NotUseOffice_FAX != value)
                {
                    _NotUseOffice_FAX = value;
                    Notify("NotUseOffice_FAX");
                }

            }
        }
        private string _NotUseOffice_FAX = "";

        /// <summary>
        /// Mobile and pager for the numbered set, separate from OutlookMobile and OutlookPager.
        /// Clear resets both.
        /// </summary>
        public string NotUseMobile
        {
            get { return _NotUseMobile; }
            set
            {
                if (_NotUseMobile != value)
                {
                    _NotUseMobile = value;
                    Notify("NotUseMobile");
                }

            }
        }
        private string _NotUseMobile = "";

        /// <summary>
        /// Pager for the numbered set.
        /// </summary>
        public string NotUsePager
        {
            get { return _NotUsePager; }
            set
            {
                if (_NotUsePager != value)
                {
                    _NotUsePager = value;
                    Notify("NotUsePager");
                }

            }
        }
        private string _NotUsePager = "";

        /// <summary>
        /// Combined office address for the numbered set. As with the primary addresses, it is
        /// independent of the street, city, state, zip and country parts that follow.
        /// </summary>
        public string NotUseOffice_Address
        {
            get { return _NotUseOffice_Address; }
            set
            {
                if (_NotUseOffice_Address != value)
                {
                    _NotUseOffice_Address = value;
                    Notify("NotUseOffice_Address");
                }

            }
        }
        private string _NotUseOffice_Address = "";

        /// <summary>
        /// The split office-address parts for the numbered set. Each part is stored alone, so
        /// setting the city never alters the street or the combined NotUseOffice_Address text.
        /// </summary>
        public string NotUseOffice_Address_Street
        {
            get { return _NotUseOffice_Address_Street; }
            set
            {
                if (_NotUseOffice_Address_Street != value)
                {
                    _NotUseOffice_Address_Street = value;
                    Notify("NotUseOffice_Address_Street");
                }

            }
        }
        private string _NotUseOffice_Address_Street = "";

        /// <summary>
        /// City part of the numbered office address.
        /// </summary>
        public string NotUseOffice_Address_City
        {
            get { return _NotUseOffice_Address_City; }
            set
            {
                if (_NotUseOffice_Address_City != value)
                {
                    _NotUseOffice_Address_City = value;
                    Notify("NotUseOffice_Address_City");
                }

            }
        }
        private string _NotUseOffice_Address_City = "";

        /// <summary>
        /// State part. Free text, with no check against a list of states.
        /// </summary>
        public string NotUseOffice_Address_State
        {
            get { return _NotUseOffice_Address_State; }
            set
            {
                if (_NotUseOffice_Address_State != value)
                {
                    _NotUseOffice_Address_State = value;
                    Notify("NotUseOffice_Address_State");
                }

            }
        }
        private string _NotUseOffice_Address_State = "";

        /// <summary>
        /// Zip part, kept as a string, so leading zeros such as "01234" survive unchanged.
        /// </summary>
        public string NotUseOffice_Address_Zip
        {
            get { return _NotUseOffice_Address_Zip; }
            set
            {
                if (_NotUseOffice_Address_Zip != value)
                {
                    _NotUseOffice_Address_Zip = value;
                    Notify("NotUseOffice_Address_Zip");
                }

            }
        }
        private string _NotUseOffice_Address_Zip = "";

        /// <summary>
        /// Country part, free text.
        /// </summary>
        public string NotUseOffice_Address_Country
        {
            get { return _NotUseOffice_Address_Country; }
            set
            {
                if (_NotUseOffice_Address_Country != value)
                {
                    _NotUseOffice_Address_Country = value;
                    Notify("NotUseOffice_Address_Country");
                }

            }
        }
        private string _NotUseOffice_Address_Country = "";

        /// <summary>
        /// Character set that goes with the numbered office address. Clear sets it to
        /// WCUI_CharSet.None together with the address parts.
        /// </summary>
        public WCUI_CharSet NotUseOffice_Address_CharSet
        {
            get { return _NotUseOffice_Address_CharSet; }
            set
            {
                if (_NotUseOffice_Address_CharSet != value)
                {
                    _NotUseOffice_Address_CharSet = value;
                    Notify("NotUseOffice_Address_CharSet");
                }

            }
        }
        /// <summary>
        /// Starts at the type's default, not at None, until Clear or a caller assigns it.
        /// </summary>
        private WCUI_CharSet _NotUseOffice_Address_CharSet;

        /// <summary>
        /// Web address for the numbered set, separate from OutlookOffice_Web.
        /// </summary>
        public string NotUseOffice_Web
        {
            get { return _NotUseOffice_Web; }
            set
            {
                if (_NotUseOffice_Web != value)
                {
                    _NotUseOffice_Web = value;
                    Notify("NotUseOffice_Web");
                }

            }
        }
        private string _NotUseOffice_Web = "";

        /// <summary>
        /// Free-form note of any length. The whole text is compared as one string, so a change in a
        /// single character of a long note stores the new text and raises one notification.
        /// </summary>
        public string Note
        {
            get { return _Note; }
            set
            {
                if (_Note != value)
                {
                    _Note = value;
                    Notify("Note");
                }

            }
        }
        private string _Note = "";

        /// <summary>
        /// Nickname and spouse are single free-text fields. Clear empties both.
        /// </summary>
        public string NickName
        {
            get { return _NickName; }
            set
            {
                if (_NickName != value)
                {
                    _NickName = value;
                    Notify("NickName");
                }

            }
        }
        private string _NickName = "";

        /// <summary>
        /// Spouse name as given.
        /// </summary>
        public string Spouse
        {
            get { return _Spouse; }
            set
            {
                if (_Spouse != value)
                {
                    _Spouse = value;
                    Notify("Spouse");
                }

            }
        }
        private string _Spouse = "";

        /// <summary>
        /// DateTime equality compares ticks only and ignores Kind. Assigning the same instant with
        /// a different DateTimeKind counts as no change, so the stored Kind stays as it was and no
        /// notification is raised.
        /// </summary>
        public DateTime Birthday
        {
            get { return _Birthday; }
            set
            {
                if (_Birthday != value)
                {
                    _Birthday = value;
                    Notify("Birthday");
                }
            }
        }
        /// <summary>
        /// Zero ticks is the same value as DateTime.MinValue and as default(DateTime). Clear writes
        /// it back, so a fresh instance and a cleared one both hold it.
        /// </summary>
        private DateTime _Birthday = new DateTime(0);

        /// <summary>
        /// Anniversary follows the same tick comparison and zero-tick start as Birthday.
        /// </summary>
        public DateTime Anniversary
        {
            get { return _Anniversary; }
            set
            {
                if (_Anniversary != value)
                {
                    _Anniversary = value;
                    Notify("Anniversary");
                }
            }
        }
        /// <summary>
        /// Starts at zero ticks, like Birthday.
        /// </summary>
        private DateTime _Anniversary = new DateTime(0);


        /// <summary>
        /// Year, month and day are kept as strings beside the Birthday DateTime. Setting them does
        /// not change Birthday, and setting Birthday does not fill them. No range check is made, so
        /// "13" as a month or "" as a day is stored as given.
        /// </summary>
        public string Birthday_Year
        {
            get { return _Birthday_Year; }
            set
            {
                if (_Birthday_Year != value)
                {
                    _Birthday_Year = value;
                    Notify("Birthday_Year");
                }

            }
        }
        private string _Birthday_Year = "";

        /// <summary>
        /// Birthday month as text. "3" and "03" are different strings, so switching between them
        /// counts as a change.
        /// </summary>
        public string Birthday_Month
        {
            get { return _Birthday_Month; }
            set
            {
                if (_Birthday_Month != value)
                {
                    _Birthday_Month = value;
                    Notify("Birthday_Month");
                }

            }
        }
        private string _Birthday_Month = "";

        /// <summary>
        /// Birthday day as text.
        /// </summary>
        public string Birthday_Day
        {
            get { return _Birthday_Day; }
            set
            {
                if (_Birthday_Day != value)
                {
                    _Birthday_Day = value;
                    Notify("Birthday_Day");
                }

            }
        }
        private string _Birthday_Day = "";

        /// <summary>
        /// Anniversary year, month and day strings, kept apart from the Anniversary DateTime in the
        /// same way as the birthday parts.
        /// </summary>
        public string Anniversary_Year
        {
            get { return _Anniversary_Year; }
            set
            {
                if (_Anniversary_Year != value)
                {
                    _Anniversary_Year = value;
                    Notify("Anniversary_Year");
                }

            }
        }
        private string _Anniversary_Year = "";

        /// <summary>
        /// Anniversary month as text.
        /// </summary>
        public string Anniversary_Month
        {
            get { return _Anniversary_Month; }
            set
            {
                if (_Anniversary_Month != value)
                {
                    _Anniversary_Month = value;
                    Notify("Anniversary_Month");
                }

            }
        }
        private string _Anniversary_Month = "";

        /// <summary>
        /// Anniversary day as text.
        /// </summary>
        public string Anniversary_Day
        {
            get { return _Anniversary_Day; }
            set
            {
                if (_Anniversary_Day != value)
                {
                    _Anniversary_Day = value;
                    Notify("Anniversary_Day");
                }
            }
        }
        private string _Anniversary_Day = "";

        /// <summary>
        /// A separate working set of address values: full text, parts and character set. It is not
        /// linked to the office, home or other address sets; values reach or leave it only through
        /// callers.
        /// </summary>
        public string AddressEditDlg_FullAddress
        {
            get { return _AddressEditDlg_FullAddress; }
            set
            {
                if (_AddressEditDlg_FullAddress != value)
                {
                    _AddressEditDlg_FullAddress = value;
                    Notify("AddressEditDlg_FullAddress");
                }
            }
        }
        private string _AddressEditDlg_FullAddress = "";
        /// <summary>
        /// Street part of the working set. Changing it leaves AddressEditDlg_FullAddress as it was.
        /// </summary>
        public string AddressEditDlg_Street
        {
            get { return _AddressEditDlg_Street; }
            set
            {
                if (_AddressEditDlg_Street != value)
                {
                    _AddressEditDlg_Street = value;
                    Notify("AddressEditDlg_Street");
                }

            }
        }
        private string _AddressEditDlg_Street = "";
        /// <summary>
        /// City part of the working set.
        /// </summary>
        public string AddressEditDlg_City
        {
            get { return _AddressEditDlg_City; }
            set
            {
                if (_AddressEditDlg_City != value)
                {
                    _AddressEditDlg_City = value;
                    Notify("AddressEditDlg_City");
                }

            }
        }
        private string _AddressEditDlg_City = "";
        /// <summary>
        /// State part of the working set.
        /// </summary>
        public string AddressEditDlg_State
        {
            get { return _AddressEditDlg_State; }

            set
            {
                if (_AddressEditDlg_State != value)
                {
                    _AddressEditDlg_State = value;
                    Notify("AddressEditDlg_State");
                }

            }
        }
        
        private string _AddressEditDlg_State = "";
        /// <summary>
        /// Zip part of the working set, kept as text.
        /// </summary>
        public string AddressEditDlg_Zip
        {
            get { return _AddressEditDlg_Zip; }
            set
            {
                if (_AddressEditDlg_Zip != value)
                {
                    _AddressEditDlg_Zip = value;
                    Notify("AddressEditDlg_Zip");
                }

            }
        }
        private string _AddressEditDlg_Zip = "";
        /// <summary>
        /// Country part of the working set.
        /// </summary>
        public string AddressEditDlg_Country
        {
            get { return _AddressEditDlg_Country; }
            set
            {
                if (_AddressEditDlg_Country != value)
                {
                    _AddressEditDlg_Country = value;
                    Notify("AddressEditDlg_Country");
                }

            }
        }
        private string _AddressEditDlg_Country = "";

        /// <summary>
        /// Character set of the working set. Clear sets it to WCUI_CharSet.None after emptying the
        /// text parts.
        /// </summary>
        public WCUI_CharSet AddressEditDlg_CharSet
        {
            get { return _AddressEditDlg_CharSet; }
            set
            {
                if (_AddressEditDlg_CharSet != value)
                {
                    _AddressEditDlg_CharSet = value;
                    Notify("AddressEditDlg_CharSet");
                }

            }
        }
        /// <summary>
        /// Starts at WCUI_CharSet's default until assigned.
        /// </summary>
        private WCUI_CharSet _AddressEditDlg_CharSet;

        /// <summary>
        /// Split parts of the primary office address. They do not update OutlookOffice_Address, and
        /// OutlookOffice_Address does not fill them.
        /// </summary>
        public string OutlookOffice_Address_Street
        {
            get { return _OutlookOffice_Address_Street; }
            set
            {
                if (_OutlookOffice_Address_Street != value)
                {
                    _OutlookOffice_Address_Street = value;
                    Notify("OutlookOffice_Address_Street");
                }
            }
        }
        private string _OutlookOffice_Address_Street = "";
        /// <summary>
        /// Office city.
        /// </summary>
        public string OutlookOffice_Address_City
        {
            get { return _OutlookOffice_Address_City; }
            set
            {
                if (_OutlookOffice_Address_City != value)
                {
                    _OutlookOffice_Address_City = value;
                    Notify("OutlookOffice_Address_City");
                }

            }
        }
        private string _OutlookOffice_Address_City = "";
        /// <summary>
        /// Office state.
        /// </summary>
        public string OutlookOffice_Address_State
        {
            get { return _OutlookOffice_Address_State; }
            set
            {
                if (_OutlookOffice_Address_State != value)
                {
                    _OutlookOffice_Address_State = value;
                    Notify("OutlookOffice_Address_State");
                }

            }
        }
        private string _OutlookOffice_Address_State = "";
        /// <summary>
        /// Office zip, kept as text.
        /// </summary>
        public string OutlookOffice_Address_Zip
        {
            get { return _OutlookOffice_Address_Zip; }
            set
            {
                if (_OutlookOffice_Address_Zip != value)
                {
                    _OutlookOffice_Address_Zip = value;
                    Notify("OutlookOffice_Address_Zip");
                }

            }
        }
        private string _OutlookOffice_Address_Zip = "";
        /// <summary>
        /// Office country. Together with OutlookOffice_Address_CharSet declared above, it completes
        /// the office set that Clear resets in one block.
        /// </summary>
        public string OutlookOffice_Address_Country
        {
            get { return _OutlookOffice_Address_Country; }
            set
            {
                if (_OutlookOffice_Address_Country != value)
                {
                    _OutlookOffice_Address_Country = value;
                    Notify("OutlookOffice_Address_Country");
                }

            }
        }
        private string _OutlookOffice_Address_Country = "";
        /// <summary>
        /// Split parts of the home address, independent of the combined OutlookHome_Address text.
        /// </summary>
        public string OutlookHome_Address_Street
        {
            get { return _OutlookHome_Address_Street; }
            set
            {
                if (_OutlookHome_Address_Street != value)
                {
                    _OutlookHome_Address_Street = value;
                    Notify("OutlookHome_Address_Street");
                }

            }
        }
        private string _OutlookHome_Address_Street = "";
        /// <summary>
        /// Home city.
        /// </summary>
        public string OutlookHome_Address_City
        {
            get { return _OutlookHome_Address_City; }
            set
            {
                if (_OutlookHome_Address_City != value)
                {
                    _OutlookHome_Address_City = value;
                    Notify("OutlookHome_Address_City");
                }

            }
        }
        private string _OutlookHome_Address_City = "";
        /// <summary>
        /// Home state.
        /// </summary>
        public string OutlookHome_Address_State
        {
            get { return _OutlookHome_Address_State; }
            set
            {
                if (_OutlookHome_Address_State != value)
                {
                    _OutlookHome_Address_State = value;
                    Notify("OutlookHome_Address_State");
                }

            }
        }
        private string _OutlookHome_Address_State = "";
        /// <summary>
        /// Home zip, kept as text.
        /// </summary>
        public string OutlookHome_Address_Zip
        {
            get { return _OutlookHome_Address_Zip; }
            set
            {
                if (_OutlookHome_Address_Zip != value)
                {
                    _OutlookHome_Address_Zip = value;
                    Notify("OutlookHome_Address_Zip");
                }

            }
        }
        private string _OutlookHome_Address_Zip = "";
        /// <summary>
        /// Home country.
        /// </summary>
        public string OutlookHome_Address_Country
        {
            get { return _OutlookHome_Address_Country; }
            set
            {
                if (_OutlookHome_Address_Country != value)
                {
                    _OutlookHome_Address_Country = value;
                    Notify("OutlookHome_Address_Country");
                }

            }
        }
        private string _OutlookHome_Address_Country = "";

        /// <summary>
        /// Character set for the home address parts.
        /// </summary>
        public WCUI_CharSet OutlookHome_Address_CharSet
        {
            get { return _OutlookHome_Address_CharSet; }
            set
            {
                if (_OutlookHome_Address_CharSet != value)
                {
                    _OutlookHome_Address_CharSet = value;
                    Notify("OutlookHome_Address_CharSet");
                }

            }
        }
        /// <summary>
        /// Starts at the type's default, while Clear writes WCUI_CharSet.None.
        /// </summary>
        private WCUI_CharSet _OutlookHome_Address_CharSet;

        /// <summary>
        /// Split parts of the other address, independent of OutlookOther_Address.
        /// </summary>
        public string OutlookOther_Address_Street
        {
            get { return _OutlookOther_Address_Street; }
            set
            {
                if (_OutlookOther_Address_Street != value)
                {
                    _OutlookOther_Address_Street = value;
                    Notify("OutlookOther_Address_Street");
                }

            }
        }
        private string _OutlookOther_Address_Street = "";
        /// <summary>
        /// City of the other address.
        /// </summary>
        public string OutlookOther_Address_City
        {
            get { return _OutlookOther_Address_City; }
            set
            {
                if (_OutlookOther_Address_City != value)
                {
                    _OutlookOther_Address_City = value;
                    Notify("OutlookOther_Address_City");
                }
            }
        }
        private string _OutlookOther_Address_City = "";
        /// <summary>
        /// State of the other address.
        /// </summary>
        public string OutlookOther_Address_State
        {
            get { return _OutlookOther_Address_State; }
            set
            {
                if (_OutlookOther_Address_State != value)
                {
                    _OutlookOther_Address_State = value;
                    Notify("OutlookOther_Address_State");
                }

            }
        }
        private string _OutlookOther_Address_State = "";
        /// <summary>
        /// Zip of the other address.
        /// </summary>
        public string OutlookOther_Address_Zip
        {
            get { return _OutlookOther_Address_Zip; }
            set
            {
                if (_OutlookOther_Address_Zip != value)
                {
                    _OutlookOther_Address_Zip = value;
                    Notify("OutlookOther_Address_Zip");
                }

            }
        }
        private string _OutlookOther_Address_Zip = "";
        /// <summary>
        /// Country of the other address.
        /// </summary>
        public string OutlookOther_Address_Country
        {
            get { return _OutlookOther_Address_Country; }
            set
            {
                if (_OutlookOther_Address_Country != value)
                {
                    _OutlookOther_Address_Country = value;
                    Notify("OutlookOther_Address_Country");
                }

            }
        }
        private string _OutlookOther_Address_Country = "";

        /// <summary>
        /// Character set for the other address parts.
        /// </summary>
        public WCUI_CharSet OutlookOther_Address_CharSet
        {
            get { return _OutlookOther_Address_CharSet; }
            set
            {
                if (_OutlookOther_Address_CharSet != value)
                {
                    _OutlookOther_Address_CharSet = value;
                    Notify("OutlookOther_Address_CharSet");
                }

            }
        }
        /// <summary>
        /// Starts at the type's default until assigned.
        /// </summary>
        private WCUI_CharSet _OutlookOther_Address_CharSet;

        /// <summary>
        /// Language value for the editing fields, stored as plain text with no check against a list
        /// of languages. An unknown value is kept and announced like any other string.
        /// </summary>
        public string WCEdit_Field_Lang
        {
            get { return _WCEdit_Field_Lang; }
            set
            {
                if (_WCEdit_Field_Lang != value)
                {
                    _WCEdit_Field_Lang = value;
                    Notify("WCEdit_Field_Lang");
                }

            }
        }
        private string _WCEdit_Field_Lang = "";

        /// <summary>
        /// A further standalone set of address parts with its own character set. It shares no
        /// storage with the other address sets, and Clear resets all of it.
        /// </summary>
        public string NotUse_Street
        {
            get { return _NotUse_Street; }
            set
            {
                if (_NotUse_Street != value)
                {
                    _NotUse_Street = value;
                    Notify("NotUse_Street");
                }

            }
        }
        private string _NotUse_Street = "";

        /// <summary>
        /// City of this standalone set.
        /// </summary>
        public string NotUse_City
        {
            get { return _NotUse_City; }
            set
            {
                if (_NotUse_City != value)
                {
                    _NotUse_City = value;
                    Notify("NotUse_City");
                }

            }
        }
        private string _NotUse_City = "";

        /// <summary>
        /// State of this standalone set.
        /// </summary>
        public string NotUse_State
        {
            get { return _NotUse_State; }
            set
            {
                if (_NotUse_State != value)
                {
                    _NotUse_State = value;
                    Notify("NotUse_State");
                }

            }
        }
        private string _NotUse_State = "";

        /// <summary>
        /// Zip of this standalone set.
        /// </summary>
        public string NotUse_Zip
        {
            get { return _NotUse_Zip; }
            set
            {
                if (_NotUse_Zip != value)
                {
                    _NotUse_Zip = value;
                    Notify("NotUse_Zip");
                }
            }
        }
        private string _NotUse_Zip = "";

        /// <summary>
        /// Country of this standalone set.
        /// </summary>
        public string NotUse_Country
        {
            get { return _NotUse_Country; }
            set
            {
                if (_NotUse_Country != value)
                {
                    _NotUse_Country = value;
                    Notify("NotUse_Country");
                }

            }
        }
        private string _NotUse_Country = "";

        /// <summary>
        /// Character set of this standalone set. In Clear it is reset before its text parts rather
        /// than after them.
        /// </summary>
        public WCUI_CharSet NotUse_CharSet
        {
            get { return _NotUse_CharSet; }
            set
            {
                if (_NotUse_CharSet != value)
                {
                    _NotUse_CharSet = value;
                    Notify("NotUse_CharSet");
                }
            }
        }
        /// <summary>
        /// Starts at the type's default until assigned.
        /// </summary>
        private WCUI_CharSet _NotUse_CharSet;


        /// <summary>
        /// Resets the card by assigning each property through its setter, not its field. Only
        /// properties whose value really changes raise PropertyChanged. If just OutlookFullName and
        /// Note hold text and every character set already holds WCUI_CharSet.None, the call raises
        /// exactly two notifications. Message is not assigned here, so it keeps its value.
        /// </summary>
        public void Clear()
        {
            // Notifications fire one by one as each line runs. A handler for OutlookFullName
            // therefore runs while OutlookFirstName and every later property still hold their old
            // values, and it sees a partly cleared object.
            OutlookFullName="";
            OutlookFirstName = "";
            OutlookLastName = "";
            OutlookPosition = "";
            OutlookCompany = "";
            OutlookDepartment = "";

            // Phone, fax, mobile and pager values return to empty. Slots that are already empty
            // stay silent.
            OutlookOffice_TEL1 = "";
            OutlookOffice_TEL2 = "";
            OutlookHome_TEL1 = "";
            OutlookHome_TEL2 = "";
            OutlookOther_TEL = "";
            OutlookCompany_Main_TEL = "";
            OutlookPrimary_TEL = "";
            OutlookOffice_FAX = "";
            OutlookHome_FAX = "";
            OutlookOther_FAX = "";
            OutlookMobile = "";
            OutlookPager = "";

            // The combined address texts are emptied here; their split parts are reset in later
            // blocks of this method.
            OutlookOffice_Address = "";
            OutlookHome_Address = "";
            OutlookOther_Address = "";

            OutlookOffice_Email1 = "";
            OutlookOffice_Email2 = "";
            OutlookOffice_Email3 = "";
            OutlookOffice_Web = "";

            // Numbered name, position, company and department slots are emptied slot by slot, each
            // with its own notification.
            NotUseFullName1 = "";
            NotUseFullName2 = "";
            NotUseFullName3 = "";

            NotUseFirstName1 = "";
            NotUseFirstName2 = "";
            NotUseFirstName3 = "";

            NotUseLastName1 = "";
            NotUseLastName2 = "";
            NotUseLastName3 = "";

            NotUsePosition1 = "";
            NotUsePosition2 = "";
            NotUsePosition3 = "";
            NotUsePosition4 = "";
            NotUsePosition5 = "";
            NotUsePosition6 = "";

            NotUseCompany1 = "";
            NotUseCompany2 = "";
            NotUseCompany3 = "";
            NotUseCompany4 = "";
            NotUseCompany5 = "";

            NotUseDepartment1 = "";
            NotUseDepartment2 = "";
            NotUseDepartment3 = "";
            NotUseDepartment4 = "";
            NotUseDepartment5 = "";

            // The numbered office phone slots.
            NotUseOffice_Tel1 = "";
            NotUseOffice_Tel2 = "";
            NotUseOffice_Tel3 = "";
            NotUseOffice_Tel4 = "";
            NotUseOffice_Tel5 = "";
            NotUseOffice_Tel6 = "";
            NotUseOffice_Tel7 = "";
            NotUseOffice_Tel8 = "";
            NotUseOffice_Tel9 = "";
            NotUseOffice_Tel10 = "";
            NotUseOffice_Tel11 = "";
            NotUseOffice_Tel12 = "";
            NotUseOffice_Tel13 = "";
            NotUseOffice_Tel14 = "";

            // The numbered-set fax, mobile and pager values.
            NotUseOffice_FAX = "";
            NotUseMobile = "";
            NotUsePager = "";

            // The numbered office address is cleared first as text and parts, then its character
            // set is set to None.
            NotUseOffice_Address = "";
            NotUseOffice_Address_Street = "";
            NotUseOffice_Address_City = "";
            NotUseOffice_Address_State = "";
            NotUseOffice_Address_Zip = "";
            NotUseOffice_Address_Country = "";
            // None is written explicitly instead of relying on the initial value. After Clear,
            // this character set reads None even on a fresh instance whose field started at the
            // type's default.
            NotUseOffice_Address_CharSet = WCUI_CharSet.None;

            NotUseOffice_Web = "";
            // Note, nickname and spouse return to empty.
            Note = "";
            NickName = "";
            Spouse = "";
            // Zero ticks matches the value each DateTime field started with. A Birthday that was
            // never set raises nothing here.
            Birthday = new DateTime(0);
            Anniversary = new DateTime(0);

            // The date strings are emptied separately, since the DateTime assignments above do not
            // touch them.
            Birthday_Year = "";
            Birthday_Month = "";
            Birthday_Day = "";
            Anniversary_Year = "";
            Anniversary_Month = "";
            Anniversary_Day = "";

            // The working address set, then the office, home and other split sets, are each
            // cleared as text parts followed by their character set.
            AddressEditDlg_FullAddress = "";
            AddressEditDlg_Street = "";
            AddressEditDlg_City = "";
            AddressEditDlg_State = "";
            AddressEditDlg_Zip = "";
            AddressEditDlg_Country = "";
            AddressEditDlg_CharSet = WCUI_CharSet.None;

            OutlookOffice_Address_Street = "";
            OutlookOffice_Address_City = "";
            OutlookOffice_Address_State = "";
            OutlookOffice_Address_Zip = "";
            OutlookOffice_Address_Country = "";
            OutlookOffice_Address_CharSet = WCUI_CharSet.None;

            OutlookHome_Address_Street = "";
            OutlookHome_Address_City = "";
            OutlookHome_Address_State = "";
            OutlookHome_Address_Zip = "";
            OutlookHome_Address_Country = "";
            OutlookHome_Address_CharSet = WCUI_CharSet.None;

            OutlookOther_Address_Street = "";
            OutlookOther_Address_City = "";
            OutlookOther_Address_State = "";
            OutlookOther_Address_Zip = "";
            OutlookOther_Address_Country = "";
            OutlookOther_Address_CharSet = WCUI_CharSet.None;

            // The language value returns to empty, like the other text fields.
            WCEdit_Field_Lang = "";

            // Here the character set is reset before its text parts, the reverse of the blocks
            // above. A handler watching NotUse_CharSet therefore still sees the old street, city,
            // state, zip and country when it runs.
            NotUse_CharSet = WCUI_CharSet.None;
            NotUse_Street = "";
            NotUse_City = "";
            NotUse_State = "";
            NotUse_Zip = "";
            NotUse_Country = "";
        }

        /// <summary>
        /// Loads the values of a recognised card, the reverse of what the edit dialog saves back:
        /// the first name, position, company, phone, address, mail and web fields go to the
        /// Outlook values, the further ones to the NotUse values.
        /// </summary>
        public void SetCard(WSCard card)
        {
            Clear();
            OutlookFullName = card.GetFieldString(WCFieldID.Name1);
            OutlookFirstName = card.GetFieldString(WCFieldID.First_Name1);
            OutlookLastName = card.GetFieldString(WCFieldID.Last_Name1);
            OutlookPosition = card.GetFieldString(WCFieldID.Position1);
            OutlookCompany = card.GetFieldString(WCFieldID.Company1);
            OutlookDepartment = card.GetFieldString(WCFieldID.Department1);
            OutlookOffice_TEL1 = card.GetFieldString(WCFieldID.Office_TEL1);
            OutlookOffice_TEL2 = card.GetFieldString(WCFieldID.Office_TEL2);
            OutlookHome_TEL1 = card.GetFieldString(WCFieldID.Home_TEL1);
            OutlookHome_TEL2 = card.GetFieldString(WCFieldID.Home_TEL2);
            OutlookOther_TEL = card.GetFieldString(WCFieldID.Other_TEL1);
            OutlookCompany_Main_TEL = card.GetFieldString(WCFieldID.Company_Main_TEL1);
            OutlookPrimary_TEL = card.GetFieldString(WCFieldID.Primary_TEL1);
            OutlookOffice_FAX = card.GetFieldString(WCFieldID.Office_FAX1);
            OutlookHome_FAX = card.GetFieldString(WCFieldID.Home_FAX1);
            OutlookOther_FAX = card.GetFieldString(WCFieldID.Other_FAX1);
            OutlookMobile = card.GetFieldString(WCFieldID.Mobile1);
            OutlookPager = card.GetFieldString(WCFieldID.Pager1);
            OutlookOffice_Email1 = card.GetFieldString(WCFieldID.Office_Email1);
            OutlookOffice_Email2 = card.GetFieldString(WCFieldID.Office_Email2);
            OutlookOffice_Email3 = card.GetFieldString(WCFieldID.Office_Email3);
            OutlookOffice_Web = card.GetFieldString(WCFieldID.Office_Web1);

            OutlookOffice_Address = card.GetFieldString(WCFieldID.Office_Address1);
            WSBinField bin = card.GetField(WCFieldID.Office_Address1)?.GetBinInfo();
            if (bin != null)
            {
                OutlookOffice_Address_Street = bin.Street;
                OutlookOffice_Address_City = bin.city;
                OutlookOffice_Address_State = bin.state;
                OutlookOffice_Address_Zip = bin.zip;
                OutlookOffice_Address_Country = bin.country;
                OutlookOffice_Address_CharSet = (WCUI_CharSet)bin.RegCharSet;
            }
            OutlookHome_Address = card.GetFieldString(WCFieldID.Home_Address1);
            bin = card.GetField(WCFieldID.Home_Address1)?.GetBinInfo();
            if (bin != null)
            {
                OutlookHome_Address_Street = bin.Street;
                OutlookHome_Address_City = bin.city;
                OutlookHome_Address_State = bin.state;
                OutlookHome_Address_Zip = bin.zip;
                OutlookHome_Address_Country = bin.country;
                OutlookHome_Address_CharSet = (WCUI_CharSet)bin.RegCharSet;
            }
            OutlookOther_Address = card.GetFieldString(WCFieldID.Other_Address1);
            bin = card.GetField(WCFieldID.Other_Address1)?.GetBinInfo();
            if (bin != null)
            {
                OutlookOther_Address_Street = bin.Street;
                OutlookOther_Address_City = bin.city;
                OutlookOther_Address_State = bin.state;
                OutlookOther_Address_Zip = bin.zip;
                OutlookOther_Address_Country = bin.country;
                OutlookOther_Address_CharSet = (WCUI_CharSet)bin.RegCharSet;
            }

            NotUseFullName1 = card.GetFieldString(WCFieldID.Name2);
            NotUseFullName2 = card.GetFieldString(WCFieldID.Name3);
            NotUseFullName3 = card.GetFieldString(WCFieldID.Name4);
            NotUseFirstName1 = card.GetFieldString(WCFieldID.First_Name2);
            NotUseFirstName2 = card.GetFieldString(WCFieldID.First_Name3);
            NotUseFirstName3 = card.GetFieldString(WCFieldID.First_Name4);
            NotUseLastName1 = card.GetFieldString(WCFieldID.Last_Name2);
            NotUseLastName2 = card.GetFieldString(WCFieldID.Last_Name3);
            NotUseLastName3 = card.GetFieldString(WCFieldID.Last_Name4);
            NotUsePosition1 = card.GetFieldString(WCFieldID.Position2);
            NotUsePosition2 = card.GetFieldString(WCFieldID.Position3);
            NotUsePosition3 = card.GetFieldString(WCFieldID.Position4);
            NotUsePosition4 = card.GetFieldString(WCFieldID.Position5);
            NotUsePosition5 = card.GetFieldString(WCFieldID.Position6);
            NotUseCompany1 = card.GetFieldString(WCFieldID.Company2);
            NotUseCompany2 = card.GetFieldString(WCFieldID.Company3);
            NotUseCompany3 = card.GetFieldString(WCFieldID.Company4);
            NotUseCompany4 = card.GetFieldString(WCFieldID.Company5);
            NotUseCompany5 = card.GetFieldString(WCFieldID.Company6);
            NotUseDepartment1 = card.GetFieldString(WCFieldID.Department2);
            NotUseDepartment2 = card.GetFieldString(WCFieldID.Department3);
            NotUseDepartment3 = card.GetFieldString(WCFieldID.Department4);
            NotUseDepartment4 = card.GetFieldString(WCFieldID.Department5);
            NotUseDepartment5 = card.GetFieldString(WCFieldID.Department6);
            NotUseOffice_FAX = card.GetFieldString(WCFieldID.Office_FAX2);
            NotUseMobile = card.GetFieldString(WCFieldID.Mobile2);
            NotUsePager = card.GetFieldString(WCFieldID.Pager2);
            NotUseOffice_Web = card.GetFieldString(WCFieldID.Office_Web2);
            NotUseOffice_Address = card.GetFieldString(WCFieldID.Office_Address2);
            bin = card.GetField(WCFieldID.Office_Address2)?.GetBinInfo();
            if (bin != null)
            {
                NotUseOffice_Address_Street = bin.Street;
                NotUseOffice_Address_City = bin.city;
                NotUseOffice_Address_State = bin.state;
                NotUseOffice_Address_Zip = bin.zip;
                NotUseOffice_Address_Country = bin.country;
                NotUseOffice_Address_CharSet = (WCUI_CharSet)bin.RegCharSet;
            }

            NickName = card.GetFieldString(WCFieldID.Nick_Name);
            Spouse = card.GetFieldString(WCFieldID.Spouse);
            Note = card.Note;
            if (card.GetField(WCFieldID.Birthday) != null)
            {
                Birthday = card.Birthday;
                Birthday_Year = Birthday.Year.ToString().PadLeft(4, '0');
                Birthday_Month = Birthday.Month.ToString().PadLeft(2, '0');
                Birthday_Day = Birthday.Day.ToString().PadLeft(2, '0');
            }
            if (card.GetField(WCFieldID.Anniversary1) != null)
            {
                Anniversary = card.Anniversary;
                Anniversary_Year = Anniversary.Year.ToString().PadLeft(4, '0');
                Anniversary_Month = Anniversary.Month.ToString().PadLeft(2, '0');
                Anniversary_Day = Anniversary.Day.ToString().PadLeft(2, '0');
            }
        }
    }
}
