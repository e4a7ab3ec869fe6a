// Stand-in for the ZXing.Net.Mobile.Forms package: the scanner view (its camera is fed by the phone stand-in) and its overlay.
using System.Windows.Input;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false, BindingMode.TwoWay);
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.TwoWay);
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>Hook for the phone stand-in: the camera sees a code. Only a scanning, analysing view reports it.</summary>
        public void RaiseScanResult(Result result)
        {
            // Unlike the package's view, this stub has no OnScanResult event, so a scan reaches a
            // page only through ScanResultCommand and the two-way Result binding.
            if (!IsScanning || !IsAnalyzing)
                return;
            Result = result;
            if (ScanResultCommand?.CanExecute(result) == true)
                ScanResultCommand.Execute(result);
        }
    }

    /// <summary>The scanner's overlay: a top and a bottom text and an optional torch button.</summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty ShowFlashButtonProperty = BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), "");
        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), "");
        public static readonly BindableProperty FlashCommandProperty = BindableProperty.Create(nameof(FlashCommand), typeof(ICommand), typeof(ZXingDefaultOverlay));

        /// <summary>
        /// Unlike the package's overlay, this stub raises no FlashButtonClicked event, so the flash
        /// button acts only through the bound FlashCommand.
        /// </summary>
        public ZXingDefaultOverlay()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var topText = new Label { HorizontalTextAlignment = TextAlignment.Center };
            topText.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));
            Children.Add(topText, 0, 0);

            var bottomText = new Label { HorizontalTextAlignment = TextAlignment.Center };
            bottomText.SetBinding(Label.TextProperty, new Binding(nameof(BottomText), source: this));
            Children.Add(bottomText, 0, 2);

            var flash = new Button { Text = "Flash", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
            flash.SetBinding(IsVisibleProperty, new Binding(nameof(ShowFlashButton), source: this));
            flash.SetBinding(Button.CommandProperty, new Binding(nameof(FlashCommand), source: this));
            Children.Add(flash, 0, 0);
        }

        public bool ShowFlashButton
        {
            get => (bool)GetValue(ShowFlashButtonProperty);
            set => SetValue(ShowFlashButtonProperty, value);
        }

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }

        public ICommand FlashCommand
        {
            get => (ICommand)GetValue(FlashCommandProperty);
            set => SetValue(FlashCommandProperty, value);
        }
    }
}
