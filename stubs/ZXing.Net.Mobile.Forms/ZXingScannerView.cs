// Stand-in for ZXing.Net.Mobile.Forms (not served here). The camera is the console: while the view
// scans, the person types the code the camera sees; it becomes a ZXing.Result (served ZXing.Net),
// is written to Result and then ScanResultCommand runs.
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
            propertyChanged: (b, o, n) => ((ZXingScannerView)b).StartCamera());
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true,
            propertyChanged: (b, o, n) => ((ZXingScannerView)b).StartCamera());
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.TwoWay);
        /// <summary>
        /// Has no effect here, whereas ZXing.Net.Mobile switches the camera's torch with it.
        /// </summary>
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public Result Result { get => (Result)GetValue(ResultProperty); set => SetValue(ResultProperty, value); }
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
        public ICommand ScanResultCommand { get => (ICommand)GetValue(ScanResultCommandProperty); set => SetValue(ScanResultCommandProperty, value); }

        bool _cameraRunning;

        void StartCamera()
        {
            if (!IsScanning || !IsAnalyzing || _cameraRunning)
                return;
            _cameraRunning = true;
            Task.Run(() =>
            {
                var code = ConsolePerson.Ask("[camera] code seen")?.Trim();
                _cameraRunning = false;
                if (string.IsNullOrEmpty(code) || !IsScanning || !IsAnalyzing)
                    return;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Every typed code is reported as CODE_128 with no result points, whatever
                    // symbology it stands for.
                    Result = new Result(code, System.Text.Encoding.UTF8.GetBytes(code), null, BarcodeFormat.CODE_128);
                    if (ScanResultCommand?.CanExecute(Result) == true)
                        ScanResultCommand.Execute(Result);
                });
            });
        }
    }

    /// <summary>
    /// Draws nothing of its own here, unlike the library's overlay, which shows its texts over the
    /// camera view.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public string BottomText { get => (string)GetValue(BottomTextProperty); set => SetValue(BottomTextProperty, value); }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init() { }
    }
}
