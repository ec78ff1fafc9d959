/*
 * Builds the page's controls in code and binds each to page-model properties; info labels show
 * only while InfoVisible, and the editor's Completed event runs a command.
 */
using System.ComponentModel;
using BELMEZA.Scan.PageModels;
using FreshMvvm;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacProductPage : FreshBaseContentPage
    {
        private ToolbarItem tlbAdd;
        private Editor txtInfo;

        public FacProductPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null whenever BindingContext is not a FacProductPageModel.
        /// </summary>
        FacProductPageModel Model => BindingContext as FacProductPageModel;

        private void InitializeComponent()
        {
            tlbAdd = new ToolbarItem { Text = "Add" };
            ToolbarItems.Add(tlbAdd);

            var entryName = new Entry();
            entryName.SetBinding(Entry.TextProperty, nameof(FacProductPageModel.FacProductName));
            entryName.SetBinding(Entry.PlaceholderProperty, nameof(FacProductPageModel.EntryBarCodePlaceholder));
            entryName.SetBinding(VisualElement.IsEnabledProperty, nameof(FacProductPageModel.AllowEnterName));
            entryName.SetBinding(Entry.ReturnCommandProperty, nameof(FacProductPageModel.EntryFacProductNameReturnCommand));

            var btnInfo = new Button { Text = "Info" };
            btnInfo.SetBinding(Button.CommandProperty, nameof(FacProductPageModel.ToggleInfoCommand));

            var lblProductCode = new Label();
            lblProductCode.SetBinding(Label.TextProperty, nameof(FacProductPageModel.ProductCode));
            lblProductCode.SetBinding(VisualElement.IsVisibleProperty, nameof(FacProductPageModel.InfoVisible));

            var lblProductName = new Label();
            lblProductName.SetBinding(Label.TextProperty, nameof(FacProductPageModel.ProductName));
            lblProductName.SetBinding(VisualElement.IsVisibleProperty, nameof(FacProductPageModel.InfoVisible));

            var separator = new BoxView { HeightRequest = 1, Color = Color.LightGray };
            separator.SetBinding(VisualElement.IsVisibleProperty, nameof(FacProductPageModel.InfoVisible));

            var lblProductPackage = new Label();
            lblProductPackage.SetBinding(Label.TextProperty, nameof(FacProductPageModel.FacProductPackageName));
            lblProductPackage.SetBinding(VisualElement.IsVisibleProperty, nameof(FacProductPageModel.InfoVisible));

            var lblStatus = new Label();
            lblStatus.SetBinding(Label.TextProperty, nameof(FacProductPageModel.FacProductStatusName));
            lblStatus.SetBinding(Label.TextColorProperty, nameof(FacProductPageModel.StatusTextColor));

            var lblChange = new Label();
            lblChange.SetBinding(Label.TextProperty, nameof(FacProductPageModel.LblChangeText));

            var lblPackage = new Label();
            lblPackage.SetBinding(Label.TextProperty, nameof(FacProductPageModel.FacPackageName));
            lblPackage.SetBinding(VisualElement.IsVisibleProperty, nameof(FacProductPageModel.HasCurrentPackage));

            var btnChecked = new Button { Text = "Checked" };
            btnChecked.SetBinding(Button.CommandProperty, nameof(FacProductPageModel.setStatusCheckedCommand));
            btnChecked.SetBinding(VisualElement.IsEnabledProperty, nameof(FacProductPageModel.StatusCheckedEnabled));

            var btnStored = new Button { Text = "Stored" };
            btnStored.SetBinding(Button.CommandProperty, nameof(FacProductPageModel.SetStatusStoredCommand));
            btnStored.SetBinding(VisualElement.IsEnabledProperty, nameof(FacProductPageModel.StatusStoredEnabled));

            var btnFailed = new Button { Text = "Failed" };
            btnFailed.SetBinding(Button.CommandProperty, nameof(FacProductPageModel.SetStatusFailedCommand));
            btnFailed.SetBinding(VisualElement.IsEnabledProperty, nameof(FacProductPageModel.StatusFailedEnabled));

            var btnUnPack = new Button { Text = "Unpack" };
            btnUnPack.SetBinding(Button.CommandProperty, nameof(FacProductPageModel.UnPackCommand));
            btnUnPack.SetBinding(VisualElement.IsEnabledProperty, nameof(FacProductPageModel.StatusRemoveEnabled));

            txtInfo = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
            txtInfo.SetBinding(Editor.TextProperty, nameof(FacProductPageModel.FacProductDescription));
            var completedBehavior = new EventToCommandBehavior { EventName = nameof(Editor.Completed) };
            completedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(FacProductPageModel.TxtDescriptionCompleted));
            txtInfo.Behaviors.Add(completedBehavior);

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10),
                    Children =
                    {
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Children = { entryName } },
                                btnInfo
                            }
                        },
                        lblProductCode,
                        lblProductName,
                        separator,
                        lblProductPackage,
                        lblStatus,
                        lblChange,
                        lblPackage,
                        btnChecked,
                        btnStored,
                        btnFailed,
                        btnUnPack,
                        txtInfo
                    }
                }
            };
        }
    }
}
