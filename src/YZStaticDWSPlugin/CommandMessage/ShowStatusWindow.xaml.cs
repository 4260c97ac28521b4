/*
 * Shows upload and connection status inside a host window given by a native handle, using a string
 * dictionary chosen by language. The constructor loads the XAML, merges the English or Chinese
 * dictionary and stores the parent handle. Window_Loaded then uses that handle to re-parent the
 * window, remove its border and maximize it. UpdateWindowState can later re-parent it to another
 * handle and size it to that window's rectangle. UpdateView routes three known preview keys to
 * text blocks and queues the text and brush changes on the dispatcher.
 */
using CMGateway.Common;
using HIK.Toolkit.WPF.CustomControls;
using IPluginProtocol;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace YZStaticDWSPlugin
{
    /// <summary>
    /// ShowStatusWindow.xaml 的交互逻辑
    /// </summary>

    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Native handle of the host window; stays IntPtr.Zero if the constructor throws before
        /// assigning it, and Window_Loaded would then pass zero to SetParent.
        /// </summary>
        private IntPtr _mainPtr = IntPtr.Zero;
        /// <summary>
        /// Pack URIs of the two string dictionaries in this assembly; MergeResource merges exactly
        /// one of them.
        /// </summary>
        private String _languageEn = "pack://application:,,,/YZStaticDWSPlugin;component/Languages/StringResource.en_US.xaml";
        private String _languageZh = "pack://application:,,,/YZStaticDWSPlugin;component/Languages/StringResource.zh_CN.xaml";

        /// <summary>
        /// Default upload background; it is the same colour UpdateControl applies when the value is
        /// "OK".
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty =
            DependencyProperty.Register("UploadStatusBg", typeof(Brush), typeof(ShowStatusWindow),
                new PropertyMetadata(new BrushConverter().ConvertFrom("#04A63E") as Brush));

        /// <summary>
        /// Default connection background; it is the same colour ConnectUpdateControl applies for
        /// any value other than "OK", so the window starts in that state until an "activeStatus"
        /// update arrives.
        /// </summary>
        public static readonly DependencyProperty ConnectStatusBgProperty =
            DependencyProperty.Register("ConnectStatusBg", typeof(Brush), typeof(ShowStatusWindow),
                new PropertyMetadata(new BrushConverter().ConvertFrom("#E80000") as Brush));

        public Brush UploadStatusBg
        {
            get { return (Brush)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }

        public Brush ConnectStatusBg
        {
            get { return (Brush)GetValue(ConnectStatusBgProperty); }
            set { SetValue(ConnectStatusBgProperty, value); }
        }
        public ShowStatusWindow(int parentHandle, LanguageTypeEnum language) : base()
        {
            try
            {
                this.InitializeComponent();
                MergeResource(language);
                _mainPtr = new IntPtr(parentHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").ErrorFormat(
                    "[err={0}]show status window create error",
                    ex.Message);
            }
        }

        private void MergeResource(LanguageTypeEnum language)
        {
            try
            {
                // Only LanguageTypeEnum.English selects the English dictionary; every other value
                // falls back to the Chinese one.
                String stringResourceUrl = language == LanguageTypeEnum.English ? _languageEn : _languageZh;
                ResourceDictionary rd = new ResourceDictionary();
                rd.Source = new Uri(stringResourceUrl, UriKind.RelativeOrAbsolute);
                // If loading the dictionary fails, the error is logged and the window keeps
                // running without these strings.
                this.Resources.MergedDictionaries.Add(rd);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").ErrorFormat(
                   "[err={0}]MergeResource error",
                   ex.Message);
            }
        }

        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);
            // GetWindowRect fills screen coordinates, and only width and height are used: a parent
            // spanning Left=100 to Right=900 gives a child 800 wide, placed at 0,0 inside the
            // parent.
            LPRect rect = new LPRect();
            Win32Utils.GetWindowRect(_mainPtr, ref rect);
            WindowInteropHelper _winHelper = new WindowInteropHelper(this);
            Win32Utils.SetParent(_winHelper.Handle, _mainPtr);
            // Unlike the other entry points, this method has no try/catch, so failures reach the
            // caller.
            Win32Utils.MoveWindow(_winHelper.Handle, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, false);
            SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").DebugFormat(
                "[Left={0},Top={1},Right={2},Bottom={3}]",
                rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The interop handle is read here because the native window exists by the time
                // Loaded fires, while the constructor only stores the parent handle.
                WindowInteropHelper _winHelper = new WindowInteropHelper(this);
                Win32Utils.SetParent(_winHelper.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(_winHelper.Handle);
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(ex);
            }
        }

        public void UpdateView(ProtocolStruct.CUpdatePreview cPreview)
        {
            try
            {
                // Unlisted keys are ignored, and a repeated key queues one update per entry, so
                // its last entry is what ends up shown.
                foreach (var cItem in cPreview.PreviewArray)
                {
                    switch (cItem.PreviewKey)
                    {
                        // Both uploadStatus and uploadResponse drive UploadStatusBg, so whichever
                        // is applied last decides the shared background.
                        case "uploadStatus":
                            UpdateControl(uploadStatus, cItem.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(uploadResponse, cItem.PreviewValue);
                            break;
                        case "activeStatus":
                            ConnectUpdateControl(activeStatus, cItem.PreviewValue);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(ex);
            }
        }

        private void UpdateControl(TextBlock tb, string value)
        {
            // BeginInvoke queues the change on the UI thread without waiting, so UpdateView can be
            // called from another thread and returns before the text changes.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                // The comparison is exact and case-sensitive: "OK" sets #04A63E, while "ok" or any
                // other text sets #E80000.
                if (value.Equals("OK"))
                {
                    UploadStatusBg = new BrushConverter().ConvertFrom("#04A63E") as Brush;
                }
                else
                {
                    UploadStatusBg = new BrushConverter().ConvertFrom("#E80000") as Brush;
                }
            }));
        }

        private void ConnectUpdateControl(TextBlock tb, string value)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                // Same rule as UpdateControl, but applied to ConnectStatusBg.
                if (value.Equals("OK"))
                {
                    ConnectStatusBg = new BrushConverter().ConvertFrom("#04A63E") as Brush;
                }
                else
                {
                    ConnectStatusBg = new BrushConverter().ConvertFrom("#E80000") as Brush;
                }
            }));
        }
    }
}
