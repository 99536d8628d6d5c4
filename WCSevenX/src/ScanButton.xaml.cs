/*
 * A user control that shows one of four scan buttons according to a scan-function value, and
 * starts the scan wizard with that value when clicked. The value lives in a dependency property.
 * Both its change callback and the CLR setter copy it into m_Type and call UpdateIcon, so the
 * visible button and the mode passed to the wizard stay in step however the value is set.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using WSABaseUI;
using WSBGlobal;
using WSAScanWzd;
using WSBSystem;

namespace WCSevenX
{
	/// <summary>
	/// ScanButton.xaml 的互動邏輯
	/// </summary>
	public partial class ScanButton : UserControl
	{
		/// <summary>
		/// Command is stored as a dependency property so it can be bound in XAML; nothing in this
		/// class invokes it.
		/// </summary>
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand),
			typeof(ScanButton));

		public ICommand Command
		{
			set { SetValue(CommandProperty, value); }
			get { return (ICommand)GetValue(CommandProperty); }
		}

		/// <summary>
		/// Registered under the name ScanFuncX, not the field's name; the registered name is the
		/// one XAML and bindings use.
		/// </summary>
		public static readonly DependencyProperty ScanFuncTypXeProperty =
			DependencyProperty.Register("ScanFuncX", typeof(ScanFuncType), typeof(ScanButton),
			new PropertyMetadata(OnScanFuncXChanged));

		/// <summary>
		/// Runs when the value changes through a binding, a style or a direct SetValue, which
		/// bypass the CLR setter. WPF does not call it when the new value equals the old one.
		/// </summary>
		private static void OnScanFuncXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ScanButton btn = d as ScanButton;
			if (btn != null)
			{
				btn.m_Type = (ScanFuncType)e.NewValue;
				btn.UpdateIcon();
			}
		}

		
		public ScanButton()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Cached copy of the dependency property, read by the click handler and UpdateIcon. It
		/// starts as SFT_NONE, so a click before any value is set passes SFT_NONE to the wizard.
		/// </summary>
		ScanFuncType m_Type = ScanFuncType.SFT_NONE;
		public ScanFuncType ScanFuncX
		{
			get { return (ScanFuncType)GetValue(ScanFuncTypXeProperty); }
			set
			{
				SetValue(ScanFuncTypXeProperty, value);
				m_Type = value;
				UpdateIcon();
			}
		}


		/// <summary>
		/// Acts only when the sender is an XImageButton, handing this control and the cached mode
		/// to the scan wizard.
		/// </summary>
		private void OnScanBoth(object sender, RoutedEventArgs e)
		{
			XImageButton imgBtn = sender as XImageButton;
			if (imgBtn != null)
			{
				WSSystem.GetSystem().GetCommand().RunScanWizard(this, m_Type);
			}
		}

		/// <summary>
		/// Exactly one of the four buttons ends up visible; any value other than the three named
		/// modes falls to the default branch and shows the none button.
		/// </summary>
		private void UpdateIcon()
		{
			switch (m_Type)
			{
				case ScanFuncType.SFT_NONE:
				default:
                    this.BtnNone.Visibility = Visibility.Visible;
					this.BtnBoth.Visibility = Visibility.Collapsed;
					this.BtnOffline.Visibility = Visibility.Collapsed;
					this.BtnOnline.Visibility = Visibility.Collapsed;
                    break;
				case ScanFuncType.SFT_BOTH:
					this.BtnNone.Visibility = Visibility.Collapsed;
					this.BtnBoth.Visibility = Visibility.Visible;
					this.BtnOffline.Visibility = Visibility.Collapsed;
					this.BtnOnline.Visibility = Visibility.Collapsed;
					break;
				case ScanFuncType.SFT_OFFLINE:
					this.BtnNone.Visibility = Visibility.Collapsed;
					this.BtnBoth.Visibility = Visibility.Collapsed;
					this.BtnOffline.Visibility = Visibility.Visible;
					this.BtnOnline.Visibility = Visibility.Collapsed;
					break;
				case ScanFuncType.SFT_ONLINE:
					this.BtnNone.Visibility = Visibility.Collapsed;
					this.BtnBoth.Visibility = Visibility.Collapsed;
					this.BtnOffline.Visibility = Visibility.Collapsed;
					this.BtnOnline.Visibility = Visibility.Visible;
					break;
			}
		}
	}
}
