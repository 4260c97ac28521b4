/*
 * Hosts the plugin's settings form as a WPF window that is placed inside a host window, binds its
 * controls to the protocol's parameter object and saves on demand. The constructor first merges a
 * language string dictionary and sets the language of the two custom controls. It then stores the
 * protocol, the host handle and the save-result callback, and calls Init to fill the unit combo
 * boxes and set the DataContext. On load the window is re-parented and maximized. Save runs the
 * protocol's SaveConfigs off the UI thread and reports the result back on it. Three value
 * converters map integer unit and split-type values to and from text and booleans.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using CMGateway.Common;
using HIK.Toolkit.WPF.CustomControls;
using IPluginProtocol;
using PluginUserControl.UserControls;

namespace YZStaticDWSPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Native handle of the host window, kept as an int; Window_Loaded wraps it in an IntPtr
        /// for re-parenting.
        /// </summary>
        private int _parentHandle = 0;
        private HttpProtocol _protocol;
        /// <summary>
        /// Pack URIs of the two string dictionaries; MergeResource chooses one of them by language.
        /// </summary>
        private string _languageEn = @"pack://application:,,,/YZStaticDWSPlugin;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = @"pack://application:,,,/YZStaticDWSPlugin;component/Languages/StringResource.zh_CN.xaml";
        private IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog;
        /// <summary>
        /// Choices for the unit combo boxes; these strings are exactly the ones the unit converters
        /// below produce and accept.
        /// </summary>
        List<string> _weightUnitList = new List<string> { "kg", "g" };
        List<string> _volumeUnitList = new List<string> { "mm", "cm" };
        /// <summary>
        /// Set through SetActivedCallback and invoked whenever the left mouse button is released
        /// over the root grid; while it is null nothing is called.
        /// </summary>
        WindowActivedCallback _activedCallback;
        public ConfigWindow(HttpProtocol httpProtocol, int parentHandle, IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            try
            {
                InitializeComponent();

                MergeResource(httpProtocol.Language);
                // Both custom controls get the opposite of the protocol language: English when the
                // protocol is simplified Chinese, otherwise simplified Chinese.
                templateExControl.LanguageEx = httpProtocol.Language == IPluginProtocol.LanguageTypeEnum.ChineseSimple? LanguageTypeEnum.English: LanguageTypeEnum.ChineseSimple;
                codeSplitControl.LanguageEx = httpProtocol.Language == IPluginProtocol.LanguageTypeEnum.ChineseSimple ? LanguageTypeEnum.English : LanguageTypeEnum.ChineseSimple;

                _protocol = httpProtocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;
                // Init reads _protocol.BussinessParam, so it must run after _protocol is assigned.
                Init();
                gridRoot.MouseLeftButtonUp += new MouseButtonEventHandler(gridRoot_MouseLeftButtonUp);
            }
            catch (Exception e)
            {
                // Every exception is logged and swallowed, so the constructor never throws; fields
                // after the failing step stay at their defaults.
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").ErrorFormat("[err={0}]config window create error",e.Message);
            }
        }

        private void MergeResource(LanguageTypeEnum language)
        {
            try
            {
                // Only English selects the en_US dictionary; every other language value falls back
                // to zh_CN.
                string source = language == LanguageTypeEnum.English ? _languageEn : _languageZh;

                ResourceDictionary resDic = new ResourceDictionary();
                resDic.Source = new Uri(source, UriKind.RelativeOrAbsolute);
                this.Resources.MergedDictionaries.Add(resDic);

            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").ErrorFormat("[err={0}]MergeResource error", e.Message);
            }
        }

        private void Init()
        {
            try
            {
                weightUnitComboBox.ItemsSource = _weightUnitList;
                volumeUnitComboBox.ItemsSource = _volumeUnitList;
                // Bindings in this window resolve against the protocol's own parameter object
                // rather than a copy held by the window.
                this.DataContext = _protocol.BussinessParam;

            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A WPF window has a native handle only after its source is created, which is why
                // re-parenting happens on Loaded rather than in the constructor.
                IntPtr pHandle = new IntPtr(_parentHandle);
                WindowInteropHelper myHelper = new WindowInteropHelper(this);
                Win32Utils.SetParent(myHelper.Handle, pHandle);
                this.WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(ex);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no protocol the click does nothing and the button stays enabled.
                if (_protocol != null)
                {
                    // Disabled until the background save completes, so a second click cannot start
                    // an overlapping save.
                    btnSave.IsEnabled = false;
                    Task.Run(() =>
                    {
                        // Stays false when SaveConfigs throws, so the callback still runs and
                        // reports failure.
                        bool isSucess = false;
                        try
                        {
                            isSucess = _protocol.SaveConfigs();
                        }
                        catch (Exception ex)
                        {
                            SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(ex);
                        }
                        // Invoke returns to the UI thread, which owns btnSave and is where the
                        // result callback runs.
                        this.Dispatcher.Invoke(() =>
                        {
                            btnSave.IsEnabled = true;
                            if (showSaveResultDialog != null)
                            {
                                this.showSaveResultDialog(isSucess);
                            }
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(ex);
            }
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            _activedCallback = func;
        }
        private void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }

        private void btnTemplate_Click(object sender, RoutedEventArgs e)
        {

        }
    }

    [ValueConversion(typeof(string), typeof(VOLUME_UNIT))]
    public class VolumeUnitToTextConverter : IValueConverter
    {
        /// <summary>
        /// value must be a boxed int or the cast throws; any value other than VOLUME_MM, including
        /// unknown numbers, shows as "cm".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
        {

            int volumeUnit = (int)value;

            if (volumeUnit != (int)VOLUME_UNIT.VOLUME_MM)
            {
                return "cm";
            }
            return "mm";
        }

        /// <summary>
        /// Only the exact lower-case "mm" maps back to VOLUME_MM; anything else, null included,
        /// becomes VOLUME_CM, returned as an int rather than the enum.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
              System.Globalization.CultureInfo culture)
        {
            string content = (string)value;
            if (content == "mm")
            {
                return (int)VOLUME_UNIT.VOLUME_MM;
            }
            else
            {
                return (int)VOLUME_UNIT.VOLUME_CM;
            }
        }
    }

    [ValueConversion(typeof(string), typeof(WEIGHT_UNIT))]
    public class WeightUnitToTextConverter : IValueConverter
    {
        /// <summary>
        /// Same scheme as the volume converter: only WEIGHT_KG shows as "kg", every other int shows
        /// as "g".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
        {

            int weightUnit = (int)value;

            if (weightUnit != (int)WEIGHT_UNIT.WEIGHT_KG)
            {
                return "g";
            }
            return "kg";
        }

        /// <summary>
        /// Only the exact string "kg" gives WEIGHT_KG; any other text, or null, gives WEIGHT_G as
        /// an int.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
              System.Globalization.CultureInfo culture)
        {
            string content = (string)value;
            if (content == "kg")
            {
                return (int)WEIGHT_UNIT.WEIGHT_KG;
            }
            else
            {
                return (int)WEIGHT_UNIT.WEIGHT_G;
            }

        }
    }

    [ValueConversion(typeof(bool), typeof(CodeSplitType))]
    public class CodeSplitTypeToBoolConverter : IValueConverter
    {
        /// <summary>
        /// parameter holds, as text, the split type one control stands for; with parameter "1", a
        /// value of 1 gives true and 2 gives false. A parameter that is not an integer throws
        /// FormatException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            int splitType = (int)value;
            return splitType == int.Parse(parameter.ToString());
        }

        /// <summary>
        /// Only true yields a number, the parameter parsed as int; false yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
              System.Globalization.CultureInfo culture)
        {
            bool BIsCodeSplitType = (bool)value;
            if (!BIsCodeSplitType)
            {
                return null;
            }

            return int.Parse(parameter.ToString());
        }
    }
}
