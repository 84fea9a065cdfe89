/*
 * Settings page for the locator. Two checkboxes and two seek bars are two-way bound to the shared
 * view model's Settings, a preview view mirrors the green and sensitivity values, and a button
 * restores the defaults. The seek bars run from 0 to 1000, and Map converts linearly in both
 * directions between that range and each setting's own range. All bindings go into one
 * CompositeDisposable that is cleared when the view is destroyed. OnViewCreated then fills in the
 * hardware and software version labels from the hosting activity.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Android.Widget;
using BradaRio.ViewModels;
using ReactiveUI;
using ReactiveUI.AndroidX;
using Xamarin.Forms.Platform.Android;
using BradaRio.Translations;

namespace BradaRio.Activities
{
    using System;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    public class FmcSettingFragment : ViewModelAwareFragment<FindMyCowLocateViewModel>
    {
        public CheckBox showGroupNameCheckbox { get; set; }
        public CheckBox visuallyStableSortCheckbox { get; set; }
        public Button defaultsButton { get; set; }
        public SeekBar seekSensitivity { get; set; }
        public SeekBar seekGreen { get; set; }

        /// <summary>
        /// Created once per fragment and readonly, so it is cleared rather than disposed to stay
        /// usable for the next view.
        /// </summary>
        private readonly CompositeDisposable viewBindings = new CompositeDisposable();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragmentfmcsettings, container, false);

            showGroupNameCheckbox = view.FindViewById<CheckBox>(Resource.Id.fragment_fmc_settings_checkbox_showgroupname);
            visuallyStableSortCheckbox = view.FindViewById<CheckBox>(Resource.Id.fragment_fmc_settings_checkbox_visualsortstability);
            seekSensitivity = view.FindViewById<SeekBar>(Resource.Id.fragment_fmc_settings_seek_sensitivity);
            seekGreen = view.FindViewById<SeekBar>(Resource.Id.fragment_fmc_settings_seek_green);
            defaultsButton = view.FindViewById<Button>(Resource.Id.fragment_fmc_settings_button_defaults);

            showGroupNameCheckbox.Text = Translations.Translations.ShowGroupName;
            view.FindViewById<TextView>(Resource.Id.fragment_fmc_settings_text_example).Text = Translations.Translations.Example;
            view.FindViewById<TextView>(Resource.Id.fragment_fmc_settings_text_green).Text = Translations.Translations.Green;
            view.FindViewById<TextView>(Resource.Id.fragment_fmc_settings_text_sensitivity).Text = Translations.Translations.Sensitivity;
            view.FindViewById<TextView>(Resource.Id.fragment_fmc_settings_high).Text = Translations.Translations.High;
            view.FindViewById<TextView>(Resource.Id.fragment_fmc_settings_low).Text = Translations.Translations.Low;
            defaultsButton.Text = Translations.Translations.Defaults;

            var fmcSettingsView = view.FindViewById<BradaRio.Views.FmcSetingsIndicationView>(Resource.Id.fragment_fmc_settings_indicationview);

            // The checkbox's Click event is what pushes its value into the settings; changes in
            // the model set Checked directly.
            this.Bind(this.ViewModel, model => model.Settings.ShowGroupName, view => view.showGroupNameCheckbox.Checked, showGroupNameCheckbox.Events().Click).DisposeWith(viewBindings);
            this.Bind(this.ViewModel, model => model.Settings.VisuallyStableSort, view => view.visuallyStableSortCheckbox.Checked, visuallyStableSortCheckbox.Events().Click).DisposeWith(viewBindings);

            // Max is set before binding so the 0–1000 progress values produced by Map fit the bar.
            seekGreen.Max = 1000;
            // SelectedFound maps in reverse: 2.0 sits at progress 0 and 0.5 at 1000, so 1.25 gives
            // 500 and progress 500 gives 1.25 back. The int cast truncates toward zero.
            this.Bind(this.ViewModel, model => model.Settings.SelectedFound, view => view.seekGreen.Progress, seekGreen.Events().ProgressChanged, found => { return (int)Map(found, 2.0, 0.5, 0, 1000); }, progress => Map(progress, 0, 1000, 2.0, 0.5)).DisposeWith(viewBindings);
            // The preview green runs from 2.0 at 2.0 to 0 at 0.5, so 1.25 previews as 1.0.
            this.WhenAnyValue(v => v.ViewModel.Settings.SelectedFound).Select(found => Map(found, 2.0, 0.5, 2.0, 0)).Subscribe(green => fmcSettingsView.Green = green).DisposeWith(viewBindings);

            seekSensitivity.Max = 1000;
            // SelectedScale maps forward: 2.0 sits at progress 0 and 4.0 at 1000, so 3.0 gives
            // 500.
            this.Bind(this.ViewModel, model => model.Settings.SelectedScale, view => view.seekSensitivity.Progress, seekSensitivity.Events().ProgressChanged, scale => { return (int)Map(scale, 2.0, 4.0, 0, 1000); }, progress => Map(progress, 0, 1000, 2.0, 4.0)).DisposeWith(viewBindings);
            // The preview sensitivity runs from 0.1 at scale 2.0 to 0.3 at scale 4.0, so 3.0
            // previews as 0.2.
            this.WhenAnyValue(v => v.ViewModel.Settings.SelectedScale).Select(scale => Map(scale, 2.0, 4.0, 0.1f, 0.3f)).Subscribe(sensitivity => fmcSettingsView.Sensitivity = sensitivity).DisposeWith(viewBindings);

            defaultsButton.Events().Click.Subscribe((args) => {
                // Only the settings are reset here; the existing bindings carry the new values
                // back to the checkboxes, seek bars and preview.
                this.ViewModel.Settings.LoadDefaults();
            }).DisposeWith(viewBindings);

            return view;
        }

        public override void OnDestroyView()
        {
            // Clear disposes every binding but leaves the readonly container usable for the next
            // OnCreateView.
            viewBindings.Clear();
            base.OnDestroyView();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Needs the hosting activity to be a FindMyCowLocateActivity. When no version info is
            // available, the two labels keep their inflated text.
            var deviceInfo = ((FindMyCowLocateActivity)view.Context.GetActivity()).GetVersionInfo();
            if(deviceInfo != null)
            {
                var softwareText = (TextView)view.FindViewById(Resource.Id.findmycow_hwsw_version_textview_software_var);
                var hardwareText = (TextView)view.FindViewById(Resource.Id.findmycow_hwsw_version_textview_hardware_var);
                softwareText.Text = deviceInfo.SoftwareVersion;
                hardwareText.Text = deviceInfo.HardwareVersion;
            }

        }

        /// <summary>
        /// Straight line through (inputMin, outputMin) and (inputMax, outputMax). For Map(1.25,
        /// 2.0, 0.5, 0, 1000) the slope is 1000 / -1.5 ≈ -666.67, giving 0 + -666.67 × -0.75 = 500.
        /// Inputs outside the range are extrapolated, not clamped.
        /// </summary>
        private double Map(double input, double inputMin, double inputMax, double outputMin, double outputMax)
        {
            var slope = 1.0 * (outputMax - outputMin) / (inputMax - inputMin);
            return outputMin + slope * (input - inputMin);
        }
    }
}
