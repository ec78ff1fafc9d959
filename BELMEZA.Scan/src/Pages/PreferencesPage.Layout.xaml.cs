/*
 * Builds the preferences screen in code as one vertical StackLayout of switches, entries, a label
 * and buttons, wrapped in a ScrollView. BuildLayout adds the controls in display order and uses
 * the two static helpers to create bound Switch and Button instances. Every binding is a property
 * path resolved against the page's BindingContext, not a fixed source. The paths come from nameof
 * on PreferencesPageModel, so renaming a model member breaks the build instead of silently
 * breaking a binding.
 */
using BELMEZA.Scan.PageModels;

using FreshMvvm;
using Xamarin.Forms;

namespace BELMEZA.Scan.Pages
{
    public partial class PreferencesPage : FreshBaseContentPage
    {

        #region Private

        /// <summary>
        /// The order of the Add calls is the on-screen order from top to bottom, and each call
        /// replaces the page's Content with a new tree.
        /// </summary>
        private void BuildLayout()
        {
            var layout = new StackLayout();

            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.UseQualityControlPage)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.UseTransportPage)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.UseCommissionPage)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.UseGoodsInPage)));

            var deviceNameLabel = new Label();
            // Label.Text binds one way by default, so this label only displays the device name and
            // never writes it back.
            deviceNameLabel.SetBinding(Label.TextProperty, nameof(PreferencesPageModel.BtDeviceName));
            layout.Children.Add(deviceNameLabel);

            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.BT_SelectDevice)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.BT_ClearDevice)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.BT_TestDevice)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.BT_SaveCommand)));

            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.SoundMsgScanner)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.SoundMsgPC)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.VerifyProjectMatch)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.VerifyQ2)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.ShowProductImages)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.ShowChangeLog)));

            var serverNameEntry = new Entry();
            // Entry.Text binds two way by default, so the typed server name is written back into
            // the model property.
            serverNameEntry.SetBinding(Entry.TextProperty, nameof(PreferencesPageModel.WcfServerName));
            layout.Children.Add(serverNameEntry);

            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.Wcf_ClearConnection)));

            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.WcfUseHttps)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.WcfSkipCertificateCheck)));
            layout.Children.Add(CreateSwitch(nameof(PreferencesPageModel.WcfDwProject)));

            var userNameEntry = new Entry();
            userNameEntry.SetBinding(Entry.TextProperty, nameof(PreferencesPageModel.WcfUserName));
            layout.Children.Add(userNameEntry);

            var passwordEntry = new Entry();
            // The password field is editable only while WcfDwProjectService is true;
            // IsEnabledProperty here is the inherited VisualElement property.
            passwordEntry.SetBinding(IsEnabledProperty, nameof(PreferencesPageModel.WcfDwProjectService));
            passwordEntry.SetBinding(Entry.TextProperty, nameof(PreferencesPageModel.WcfPassword));
            // Masking follows WcfHidePassword, so showing the password is driven entirely by the
            // model.
            passwordEntry.SetBinding(Entry.IsPasswordProperty, nameof(PreferencesPageModel.WcfHidePassword));
            layout.Children.Add(passwordEntry);

            // The second argument gates these three buttons on WcfDwProjectService, the same
            // property that gates the password entry; the save button below is not gated.
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.Wcf_ShowPassword), nameof(PreferencesPageModel.WcfDwProjectService)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.Wcf_SetNoPassword), nameof(PreferencesPageModel.WcfDwProjectService)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.Wcf_TestConnection), nameof(PreferencesPageModel.WcfDwProjectService)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.Wcf_SaveCommand)));

            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.ResetPreferencesCommand)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.ResetGoodsInDbCommand)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.ResetPickingDbCommand)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.ResetLoadControlDbCommand)));
            layout.Children.Add(CreateButton(nameof(PreferencesPageModel.ResetLogoCache)));

            // The ScrollView lets the long stack scroll when it is taller than the screen.
            Content = new ScrollView { Content = layout };
        }

        #endregion

        #region Helpers

        private static Switch CreateSwitch(string path)
        {
            var toggle = new Switch();
            // IsToggled binds two way by default, so flipping the switch updates the model
            // property.
            toggle.SetBinding(Switch.IsToggledProperty, path);
            return toggle;
        }

        private static Button CreateButton(string commandPath, string enabledPath = null)
        {
            var button = new Button();
            // A null path leaves IsEnabled unbound, so the button's enabled state then depends
            // only on its command.
            if (enabledPath != null)
            {
                button.SetBinding(IsEnabledProperty, enabledPath);
            }
            // The bound command runs when the button is tapped, and its CanExecute also affects
            // whether the button is enabled.
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        #endregion

    }
}
