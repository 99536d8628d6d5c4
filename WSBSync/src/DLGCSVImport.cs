using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using MiriVio;
using WSBSync;
using WSBSystem;
using WSBUtility;

namespace WSBSyncAPP
{
    /// <summary>
    /// The CSV import: asks for a CSV file, shows each of its columns with the card field it maps to
    /// (guessed from the header, changeable), and Import adds one card a row.
    /// </summary>
    public class DLGCSVImport : Window
    {
        private readonly StackPanel m_Columns = new StackPanel();
        private readonly List<ComboBox> m_vMap = new List<ComboBox>();
        private List<string[]> m_vRow;

        public DLGCSVImport()
        {
            Title = "CSV";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            panel.Children.Add(new ScrollViewer() { Content = m_Columns, MaxHeight = 400 });
            panel.Children.Add(PimSelWnd.ButtonRow("Import", OnImport));
            Content = panel;
            Loaded += (s, e) => OnLoaded();
        }

        private void OnLoaded()
        {
            OpenFileDialog dlg = new OpenFileDialog() { Filter = "CSV (*.csv)|*.csv" };
            if (dlg.ShowDialog(this) != true)
            {
                Close();
                return;
            }
            m_vRow = DataExchange.ReadCSV(dlg.FileName);
            if (m_vRow.Count == 0)
            {
                Close();
                return;
            }
            Title = dlg.FileName;
            WDisplayCard display = XGlobalStorage.GetGlobalX().DisplayCard;
            List<KeyValuePair<WCFieldID, string>> vField = new List<KeyValuePair<WCFieldID, string>>() { new KeyValuePair<WCFieldID, string>(WCFieldID.NULLFIELD, "") };
            vField.AddRange(DataExchange.CardFields.Select(f => new KeyValuePair<WCFieldID, string>(f, display.FieldName(f, true))));
            WCFieldID[] vGuess = DataExchange.MapColumns(m_vRow[0]);
            for (int i = 0; i < m_vRow[0].Length; i++)
            {
                ComboBox cb = new ComboBox() { ItemsSource = vField, DisplayMemberPath = "Value", SelectedValuePath = "Key", SelectedValue = vGuess[i] };
                Grid row = new Grid() { Margin = new Thickness(0, 2, 0, 2) };
                row.ColumnDefinitions.Add(new ColumnDefinition());
                row.ColumnDefinitions.Add(new ColumnDefinition());
                row.Children.Add(new TextBlock() { Text = m_vRow[0][i] });
                Grid.SetColumn(cb, 1);
                row.Children.Add(cb);
                m_Columns.Children.Add(row);
                m_vMap.Add(cb);
            }
        }

        private void OnImport()
        {
            if (m_vRow == null)
                return;
            try
            {
                int nAdded = DataExchange.ImportCSV(m_vRow.Skip(1), m_vMap.Select(cb => (WCFieldID)cb.SelectedValue).ToArray());
                MessageBox.Show(this, string.Format("{0} cards imported.", nAdded), Title);
                DialogResult = true;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WSBSync", LOG_LEVEL.ERROR, "DLGCSVImport: " + e.Message);
                MessageBox.Show(this, e.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
