/*
 * Builds a multi-stop Google Maps directions request from an ordered list of address rows held in
 * AddrPanel. When the window loads, one row is created per card returned by the card collection,
 * and each row offers that card's non-empty addresses in a combo box. Free-text rows can be
 * inserted later and are tagged with a fresh Guid instead of a card. Every row is wired back to
 * the four public methods, which find a row by comparing the given ID string with the tagged
 * card's CardID or the Guid's string form, then move, delete or insert around it. On OK, the panel
 * order becomes the route: the first row is the start, the second the destination, and each later
 * row an extra " to:" stop.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;
using System.Windows.Controls;

using MiriVio;
using WSBSystem;

using Process = System.Diagnostics.Process;

namespace WSAUtilityUI
{
    /// <summary>
    /// Interaction logic for MultiPathDlg.xaml
    /// </summary>
    public partial class MultiPathDlg : Window
    {
        #region API: Public Method

        /// <summary>
        /// 利用CardID將物件往上移，更改物件在排序的位置
        /// </summary>
        public void OnUpPosition( string CardID )
        {
            //查詢所要移動的物件
            int I = 0;
            // Stays null when no AddrBox matches. Card-backed rows are matched by CardID and
            // free-text rows by the Guid's default string form.
            AddrBox thisObj = null;
            foreach (var _Obj in AddrPanel.Children)
            {
                if (_Obj is AddrBox)
                {
                    AddrBox _Box = _Obj as AddrBox;
                    if (_Box.Tag is WSCard)
                    {
                        WSCard _Card = _Box.Tag as WSCard;
                        if (_Card.CardID == CardID)
                        {
                            thisObj = _Box;
                            break;
                        }
                    }
                    else if (_Box.Tag is Guid)
                    {
                        string GUID = _Box.Tag.ToString();
                        if (GUID == CardID)
                        {
                            thisObj = _Box;
                            break;
                        }
                    }
                }
                I++;
            }
            // The row is removed first so the target index is computed on the shortened list; e.g.
            // a match at index 2 is removed and put back at 1, while a match at index 0 goes back
            // at Max(-1, 0) = 0 and stays first.
            AddrPanel.Children.RemoveAt( I );
            if( thisObj != null )
                AddrPanel.Children.Insert( Math.Max( I - 1, 0 ), thisObj );
        }

        /// <summary>
        /// 利用CardID將物件往下移，更改物件在排序的位置
        /// </summary>
        public void OnDownPosition( string CardID )
        {
            //查詢所要移動的物件
            int I = 0;
            AddrBox thisObj = null;
            foreach( var _Obj in AddrPanel.Children )
            {
                if( _Obj is AddrBox )
                {
                    AddrBox _Box = _Obj as AddrBox;
                    if( _Box.Tag is WSCard )
                    {
                        WSCard _Card = _Box.Tag as WSCard;
                        if( _Card.CardID == CardID )
                        {
                            thisObj = _Box;
                            break;
                        }
                    }
                    else if( _Box.Tag is Guid )
                    {
                        string GUID = _Box.Tag.ToString( );
                        if( GUID == CardID )
                        {
                            thisObj = _Box;
                            break;
                        }
                    }
                }
                I++;
            }
            AddrPanel.Children.RemoveAt( I );
            // The target is clamped to the shortened count: with three children and a match at 1,
            // the row is removed (count 2) and inserted at Min(2, 2) = 2, the end; a match already
            // at index 2 goes back at Min(3, 2) = 2 and stays last.
            if( thisObj != null )
                AddrPanel.Children.Insert( Math.Min( I + 1, AddrPanel.Children.Count ), thisObj );
        }

        /// <summary>
        /// 刪除指定索引的物件
        /// </summary>
        public void OnDelete( string CardID )
        {
            //查詢所要刪除的物件
            int I = 0;
            AddrBox thisObj = null;
            // Locates the row with the same comparison as the move methods, then removes it by its
            // index.
            foreach( var _Obj in AddrPanel.Children )
            {
                if( _Obj is AddrBox )
                {
                    AddrBox _Box = _Obj as AddrBox;
                    if( _Box.Tag is WSCard )
                    {
                        WSCard _Card = _Box.Tag as WSCard;
                        if( _Card.CardID == CardID )
                        {
                            thisObj = _Box;
                            break;
                        }
                    }
                    else if( _Box.Tag is Guid )
                    {
                        string GUID = _Box.Tag.ToString( );
                        if( GUID == CardID )
                        {
                            thisObj = _Box;
                            break;
                        }
                    }
                }
                I++;
            }
            AddrPanel.Children.RemoveAt( I );
        }

        /// <summary>
        /// 添加中繼點，插入新的輸入欄位於指定的索引處
        /// </summary>
        public void OnAdd( string szCardID )
        {
            //新增AddrBox
            AddrBox newBox = new AddrBox( true );
            // A new Guid marks the row as free text and gives it an ID these methods can match
            // through its string form. It also makes OKBtn_Click read its AddrTextBox instead of a
            // combo selection.
            newBox.Tag = Guid.NewGuid( );
            // The new row gets the same four handlers as rows created on load, so it can itself be
            // moved, deleted or used to insert another row.
            newBox.OnUpPositionEvent = this.OnUpPosition;
            newBox.OnDownPositionEvent = this.OnDownPosition;
            newBox.OnDeleteEvent = this.OnDelete;
            newBox.OnAddEvent = this.OnAdd;
            //插入於指定的索引處
            int I = 0;
            foreach( var _Obj in AddrPanel.Children )
            {
                if( _Obj is AddrBox )
                {
                    AddrBox _Box = _Obj as AddrBox;
                    if( _Box.Tag is WSCard )
                    {
                        WSCard _Card = _Box.Tag as WSCard;
                        if( _Card.CardID == szCardID )
                        {
                            break;
                        }
                    }
                    else if( _Box.Tag is Guid )
                    {
                        string GUID = _Box.Tag.ToString( );
                        if( GUID == szCardID )
                        {
                            break;
                        }
                    }
                }
                I++;
            }
            // Inserting at I + 1 places the new row directly after the matched one; e.g. a match
            // at index 0 puts the new row at index 1, making it the destination when OK builds the
            // URL.
            AddrPanel.Children.Insert( I + 1, newBox );
        }
        /// <summary>
        /// Works like OnAdd, but the inserted free-text row is prefilled with the given title and
        /// address. Each address combo item receives this method as its OnAddAddress callback.
        /// </summary>
        public void OnAddAddr(string szCardID, string szTitle, string szAddr)
        {
            //新增AddrBox
            AddrBox newBox = new AddrBox(true);
            newBox.Tag = Guid.NewGuid();
            newBox.OnUpPositionEvent = this.OnUpPosition;
            newBox.OnDownPositionEvent = this.OnDownPosition;
            newBox.OnDeleteEvent = this.OnDelete;
            newBox.OnAddEvent = this.OnAdd;
            newBox.AddrTitle.Text = szTitle;
            newBox.AddrTextBox.Text = szAddr;
            //插入於指定的索引處
            int I = 0;
            foreach (var _Obj in AddrPanel.Children)
            {
                if (_Obj is AddrBox)
                {
                    AddrBox _Box = _Obj as AddrBox;
                    if (_Box.Tag is WSCard)
                    {
                        WSCard _Card = _Box.Tag as WSCard;
                        if (_Card.CardID == szCardID)
                        {
                            break;
                        }
                    }
                    else if (_Box.Tag is Guid)
                    {
                        string GUID = _Box.Tag.ToString();
                        if (GUID == szCardID)
                        {
                            break;
                        }
                    }
                }
                I++;
            }
            AddrPanel.Children.Insert(I + 1, newBox);
        }
        #endregion

        #region Event Response
        /// <summary>
        /// Fills the panel once the window has loaded, with one card-backed row per card in the
        /// order the collection returns them.
        /// </summary>
        private void MultiPathDlg_Loaded( object sender , RoutedEventArgs e )
        {
            // Button captions come from the UI string table.
            OKBtn.Content = WSSystem.GetSystem( ).GetUIString( "WSAUTILITYUI.mlg" , 34 );
            CancelBtn.Content = WSSystem.GetSystem( ).GetUIString( "WSAUTILITYUI.mlg" , 35 );

            List<WSCard> systemCards = WSSystem.GetSystem( ).GetGlobalObj( ).CardCollection.GetSelectCards( false );
            int I = 0;
            foreach( var _Card in systemCards )
            {
                // Card rows are built with false, unlike the true used for inserted rows, and keep
                // the card in Tag so lookups and OK can recognise them.
                AddrBox _AddrBox = new AddrBox( false );
                _AddrBox.Tag = _Card;
                for( int J = 0 ; J < _Card.Address.Count ; J++ )
                {
                    // Each address is turned into text with ToGoogleAddressText, the same text
                    // later URL-encoded into the directions request.
                    string _AddrText = _Card.Address[ J ].ToGoogleAddressText( );
                    AddrComboItem _AddrCombo = new AddrComboItem( );
                    _AddrCombo.AddrText.Text = _AddrText;
                    _AddrCombo.Tag = _Card;
                    // The tooltip and the add button's Tag both carry the display field name for
                    // this address's ID.
                    _AddrCombo.ToolTip = WSSystem.GetSystem( ).GetDisplayCard( ).FieldName( _Card.Address[ J ].GetID( ) , true );
                    _AddrCombo.AddTextBtn.Tag = WSSystem.GetSystem( ).GetDisplayCard( ).FieldName( _Card.Address[ J ].GetID( ) , true );
                    // Lets the item call back into OnAddAddr to insert a prefilled free-text row.
                    _AddrCombo.OnAddAddress = this.OnAddAddr;
                    // Addresses whose text is empty are skipped, so the combo can hold fewer items
                    // than the card has addresses.
                    if( _AddrText.Length > 0 )
                    {
                        _AddrBox.AddrNameCombo.Items.Add( _AddrCombo );
                    }
                }
                // Preselects the first listed address, which OK uses unless the user picks
                // another.
                _AddrBox.AddrNameCombo.SelectedIndex = 0;
                // The row title is the card's first name and stays untouched when the card has no
                // names.
                if( _Card.Name.Count > 0 )
                {
                    _AddrBox.AddrTitle.Text = _Card.Name[ 0 ].Name;
                }
                _AddrBox.UpdateLayout( );
                _AddrBox.OnUpPositionEvent = this.OnUpPosition;
                _AddrBox.OnDownPositionEvent = this.OnDownPosition;
                _AddrBox.OnDeleteEvent = this.OnDelete;
                _AddrBox.OnAddEvent = this.OnAdd;
                // Appended at the end, so the initial route order follows the card order.
                AddrPanel.Children.Add( _AddrBox );
                I++;
            }
        }

        /// <summary>
        /// 對URL字串進行編碼
        /// </summary>
        private string UrlEncode( string strAddr )
        {
            // Null or empty input yields null. Because string.Format renders a null argument as an
            // empty string, an empty row still adds e.g. "&saddr=" with no value.
            if( !string.IsNullOrEmpty( strAddr ) )
                return HttpUtility.UrlEncode( strAddr );
            else
                return null;
        }

        /// <summary>
        /// Walks the rows in panel order, appends one URL piece per row, then opens the result.
        /// </summary>
        private void OKBtn_Click( object sender , RoutedEventArgs e )
        {
            int I = 0;
            // Base query with f=d; every piece below is appended to it.
            string cmdurl = "http://maps.google.com/maps?f=d";
            foreach( var _Obj in AddrPanel.Children )
            {
                // Position decides the role: index 0 becomes saddr, index 1 daddr, and every later
                // index a " to:" segment that extends the daddr value. For rows A, B, C this gives
                // &saddr=A&daddr=B to:C, with each address URL-encoded.
                if( I == 0 )
                {
                    string saddr = "";
                    if( _Obj is AddrBox )
                    {
                        AddrBox _AddrBox = _Obj as AddrBox;
                        if( _AddrBox.Tag is WSCard )
                        {
                            // Card rows use the text of the selected combo item; if the selection
                            // is not an AddrComboItem, the piece stays empty.
                            if( _AddrBox.AddrNameCombo.SelectedItem is AddrComboItem )
                            {
                                AddrComboItem addrText = _AddrBox.AddrNameCombo.SelectedItem as AddrComboItem;
                                string AddrText = addrText.AddrText.Text;
                                saddr = string.Format( "&saddr={0}" , UrlEncode( AddrText ) );
                            }
                        }
                        else if(_AddrBox.Tag is Guid)
                        {
                            // Free-text rows use whatever the user typed into AddrTextBox.
                            string AddrText = _AddrBox.AddrTextBox.Text;
                            saddr = string.Format( "&saddr={0}" , UrlEncode( AddrText ) );
                        }
                    }
                    // A child that is not an AddrBox still uses up this position and appends an
                    // empty string.
                    cmdurl = cmdurl + saddr;
                }
                else if( I == 1 )
                {
                    string daddr = "";
                    if( _Obj is AddrBox )
                    {
                        AddrBox _AddrBox = _Obj as AddrBox;
                        if( _AddrBox.Tag is WSCard )
                        {
                            if( _AddrBox.AddrNameCombo.SelectedItem is AddrComboItem )
                            {
                                AddrComboItem addrText = _AddrBox.AddrNameCombo.SelectedItem as AddrComboItem;
                                string AddrText = addrText.AddrText.Text;
                                daddr = string.Format( "&daddr={0}" , UrlEncode( AddrText ) );
                            }
                        }
                        else if( _AddrBox.Tag is Guid )
                        {
                            string AddrText = _AddrBox.AddrTextBox.Text;
                            daddr = string.Format( "&daddr={0}" , UrlEncode( AddrText ) );
                        }
                    }
                    cmdurl = cmdurl + daddr;
                }
                else
                {
                    string taddr = "";
                    if( _Obj is AddrBox )
                    {
                        AddrBox _AddrBox = _Obj as AddrBox;
                        if( _AddrBox.Tag is WSCard )
                        {
                            if( _AddrBox.AddrNameCombo.SelectedItem is AddrComboItem )
                            {
                                AddrComboItem addrText = _AddrBox.AddrNameCombo.SelectedItem as AddrComboItem;
                                string AddrText = addrText.AddrText.Text;
                                // Only the address is encoded, not the " to:" prefix, so each
                                // extra stop continues the daddr value.
                                taddr = string.Format( " to:{0}" , UrlEncode( AddrText ) );
                            }
                        }
                        else if( _AddrBox.Tag is Guid )
                        {
                            string AddrText = _AddrBox.AddrTextBox.Text;
                            taddr = string.Format( " to:{0}" , UrlEncode( AddrText ) );
                        }
                    }
                    cmdurl = cmdurl + taddr;
                }
                I++;
            }
            // The finished URL is passed to Process.Start. Any exception is shown in a message
            // box, and the dialog closes either way.
            try
            {
                Process.Start( cmdurl );
            }
            catch( Exception ex )
            {
                MessageBox.Show( ex.Message );
            }
            Close( );
        }

        /// <summary>
        /// Closes without building or opening any URL.
        /// </summary>
        private void CancelBtn_Click( object sender , RoutedEventArgs e )
        {
            Close( );
        }
        #endregion

        #region Constructor
        public MultiPathDlg( )
        {
            InitializeComponent( );
            // Rows are built in the Loaded handler, after InitializeComponent has created
            // AddrPanel and the buttons.
            this.Loaded += MultiPathDlg_Loaded;
        }
        #endregion
    }
}
