/*
 * Builds the pick request page in code, binding every control to the page model: toolbar commands,
 * the scanner entry, a collapsible info frame, three buttons that send a pick type to one shared
 * command, a pick type carousel and a status bar. Each carousel item gets its view from
 * PickTypeTemplate, which stacks a product, lease package and collo list built from the page's row
 * templates and shows only the list the item's flag selects.
 */
using FreshMvvm;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELMEZA.Scan.Picking.PageModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking.Models;

namespace BELMEZA.Scan.Picking.Pages
{
    public partial class PickRequestPage : FreshBaseContentPage
    {
        private PickRequestPage page;
        private ToolbarItem tlbAdd;
        private Button tbTransportProduct;
        private Button tbLeasepackage;
        private Button tbColli;
        private IndicatorView indicatorView;
        private CarouselView CarouselPackagingProduct;

        /// <summary>
        /// Builds the page in code; every Binding path here resolves against the page model set as
        /// BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            page = this;
            SetBinding(TitleProperty, new Binding("PageHeader"));

            tlbAdd = new ToolbarItem
            {
                Text = rscMessages.PickPage_Upload,
                Order = ToolbarItemOrder.Secondary
            };
            tlbAdd.SetBinding(MenuItem.CommandProperty, new Binding("UploadCommand"));
            ToolbarItems.Add(tlbAdd);

            var hidePackagesItem = new ToolbarItem
            {
                Text = rscMessages.HidePackagesOnColli,
                Order = ToolbarItemOrder.Secondary
            };
            hidePackagesItem.SetBinding(MenuItem.CommandProperty, new Binding("ToggleHidePackageInColli"));
            ToolbarItems.Add(hidePackagesItem);

            var fixScanEvalItem = new ToolbarItem
            {
                Text = rscMessages.PickRequestPage_FixScanEvalInteractive,
                Order = ToolbarItemOrder.Secondary
            };
            fixScanEvalItem.SetBinding(MenuItem.CommandProperty, new Binding("ToggleFixScanEvalInteractive"));
            ToolbarItems.Add(fixScanEvalItem);

            // Main layout
            var mainStack = new StackLayout();
            var switchStyle = new Style(typeof(Switch))
            {
                BasedOn = (Style)Application.Current.Resources["DW_switch"]
            };
            var stackResources = new ResourceDictionary();
            stackResources.Add(switchStyle);
            mainStack.Resources = stackResources;
            mainStack.Orientation = StackOrientation.Vertical;
            mainStack.Style = (Style)Application.Current.Resources["PrimaryStack"];
            mainStack.VerticalOptions = LayoutOptions.Start;
            mainStack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("PageBackColor"));

            // Scanner row
            var gridScanner = new Grid
            {
                Style = (Style)Application.Current.Resources["gridScanner"]
            };

            var scannerEntry = new Entry();
            Grid.SetColumn(scannerEntry, 0);
            Grid.SetRow(scannerEntry, 0);
            scannerEntry.SetBinding(Entry.TextProperty, new Binding("ScannerCode"));
            scannerEntry.Style = (Style)Application.Current.Resources["ScannerEntry"];
            scannerEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            scannerEntry.SetBinding(Entry.PlaceholderProperty, new Binding("EntryBarCodePlaceholder"));
            scannerEntry.IsEnabled = true;
            scannerEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("EntryCodeReturnCommand"));
            gridScanner.Children.Add(scannerEntry);

            var infoButton = new ImageButton();
            Grid.SetColumn(infoButton, 1);
            Grid.SetRow(infoButton, 0);
            infoButton.Style = (Style)Application.Current.Resources["FullInfoButton"];
            infoButton.SetBinding(ImageButton.CommandProperty, new Binding("ToggleInfoCommand"));
            infoButton.VerticalOptions = LayoutOptions.Center;
            infoButton.HorizontalOptions = LayoutOptions.End;
            gridScanner.Children.Add(infoButton);

            var scanEvalSwitch = new Switch();
            Grid.SetColumn(scanEvalSwitch, 2);
            Grid.SetRow(scanEvalSwitch, 0);
            scanEvalSwitch.SetBinding(Switch.IsToggledProperty, new Binding("ScanEvalInteractive", BindingMode.TwoWay));
            scanEvalSwitch.SetBinding(VisualElement.IsEnabledProperty, new Binding("ScanEvalInteractiveEnabled"));
            scanEvalSwitch.VerticalOptions = LayoutOptions.Center;
            scanEvalSwitch.HorizontalOptions = LayoutOptions.End;
            gridScanner.Children.Add(scanEvalSwitch);

            mainStack.Children.Add(gridScanner);

            // Pick request info
            var infoFrame = new Frame
            {
                Style = (Style)Application.Current.Resources["frame5"]
            };
            infoFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("InfoVisible"));

            var infoStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0d
            };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };

            var pickRequestLabel = new Label();
            Grid.SetColumn(pickRequestLabel, 0);
            Grid.SetRow(pickRequestLabel, 0);
            pickRequestLabel.SetBinding(Label.TextProperty, new Binding("PickRequestLabel"));
            pickRequestLabel.Style = (Style)Application.Current.Resources["InfoText"];
            pickRequestLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            headerStack.Children.Add(pickRequestLabel);
            infoStack.Children.Add(headerStack);

            var infoGrid = new Grid();
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.75, GridUnitType.Star) });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var codeLabel = new Label();
            Grid.SetColumn(codeLabel, 0);
            Grid.SetColumnSpan(codeLabel, 2);
            Grid.SetRow(codeLabel, 0);
            codeLabel.SetBinding(Label.TextProperty, new Binding("PickRequest.Code") { TargetNullValue = rscMessages.MissingCode });
            codeLabel.Style = (Style)Application.Current.Resources["InfoText"];
            codeLabel.MaxLines = 2;
            codeLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            infoGrid.Children.Add(codeLabel);

            var transportNameLabel = new Label();
            Grid.SetColumn(transportNameLabel, 0);
            Grid.SetColumnSpan(transportNameLabel, 2);
            Grid.SetRow(transportNameLabel, 1);
            transportNameLabel.SetBinding(Label.TextProperty, new Binding("PickRequest.TransportName"));
            transportNameLabel.Style = (Style)Application.Current.Resources["InfoText"];
            transportNameLabel.MaxLines = 2;
            transportNameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            infoGrid.Children.Add(transportNameLabel);

            var dtPickCaption = new Label();
            Grid.SetColumn(dtPickCaption, 0);
            Grid.SetRow(dtPickCaption, 2);
            dtPickCaption.Style = (Style)Application.Current.Resources["LabelText"];
            dtPickCaption.Text = rscMessages.PickPagePage_dtPick;
            dtPickCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("PickRequest.HasDtPick"));
            infoGrid.Children.Add(dtPickCaption);

            var dtPickLabel = new Label();
            Grid.SetColumn(dtPickLabel, 1);
            Grid.SetRow(dtPickLabel, 2);
            dtPickLabel.Style = (Style)Application.Current.Resources["InfoText"];
            dtPickLabel.SetBinding(Label.TextProperty, new Binding("PickRequest.SDtPick"));
            dtPickLabel.MaxLines = 2;
            dtPickLabel.HorizontalOptions = LayoutOptions.Start;
            dtPickLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PickRequest.HasDtPick"));
            infoGrid.Children.Add(dtPickLabel);

            var placeUnloadCaption = new Label();
            Grid.SetColumn(placeUnloadCaption, 0);
            Grid.SetRow(placeUnloadCaption, 3);
            placeUnloadCaption.Style = (Style)Application.Current.Resources["LabelText"];
            placeUnloadCaption.Text = rscMessages.TransportPage_lblPlaceUnload;
            placeUnloadCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("PickRequest.HasPlaceUnload"));
            infoGrid.Children.Add(placeUnloadCaption);

            var placeUnloadLabel = new Label();
            Grid.SetColumn(placeUnloadLabel, 1);
            Grid.SetRow(placeUnloadLabel, 3);
            placeUnloadLabel.SetBinding(Label.TextProperty, new Binding("PickRequest.PlaceUnload"));
            placeUnloadLabel.Style = (Style)Application.Current.Resources["InfoText"];
            placeUnloadLabel.MaxLines = 2;
            placeUnloadLabel.HorizontalOptions = LayoutOptions.Start;
            placeUnloadLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PickRequest.HasPlaceUnload"));
            infoGrid.Children.Add(placeUnloadLabel);

            infoStack.Children.Add(infoGrid);
            infoFrame.Content = infoStack;
            mainStack.Children.Add(infoFrame);

            // Pick type buttons
            var buttonGrid = new Grid
            {
                Padding = new Thickness(5d, 5d, 5d, 0d)
            };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.33, GridUnitType.Star) });
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

            tbTransportProduct = new Button();
            Grid.SetColumn(tbTransportProduct, 0);
            Grid.SetRow(tbTransportProduct, 0);
            tbTransportProduct.Text = rscMessages.PickRequestPage_TransportProductButton;
            tbTransportProduct.Padding = new Thickness(5d, 5d, 5d, 5d);
            tbTransportProduct.SetBinding(Button.TextColorProperty, new Binding("TbTransportProductTextColor"));
            tbTransportProduct.BackgroundColor = (Color)Application.Current.Resources["BackColorMaterial"];
            tbTransportProduct.SetBinding(Button.CommandProperty, new Binding("SelectTransportProductPageCommand"));
            tbTransportProduct.CommandParameter = PickTypeCarouselData.PickTypeT.TransportProduct;
            buttonGrid.Children.Add(tbTransportProduct);

            tbLeasepackage = new Button();
            Grid.SetColumn(tbLeasepackage, 1);
            Grid.SetRow(tbLeasepackage, 0);
            tbLeasepackage.Text = rscMessages.PickRequestPage_PackageButton;
            tbLeasepackage.Padding = new Thickness(5d, 5d, 5d, 5d);
            tbLeasepackage.SetBinding(Button.TextColorProperty, new Binding("TbLeasePackageTextColor"));
            tbLeasepackage.BackgroundColor = (Color)Application.Current.Resources["BackColorLeasePackage"];
            tbLeasepackage.SetBinding(Button.CommandProperty, new Binding("SelectTransportProductPageCommand"));
            tbLeasepackage.CommandParameter = PickTypeCarouselData.PickTypeT.LeasePackage;
            buttonGrid.Children.Add(tbLeasepackage);

            tbColli = new Button();
            Grid.SetColumn(tbColli, 2);
            Grid.SetRow(tbColli, 0);
            tbColli.Text = rscMessages.PickRequestPage_ColliButton;
            tbColli.Padding = new Thickness(5d, 5d, 5d, 5d);
            tbColli.SetBinding(Button.TextColorProperty, new Binding("TbColliTextColor"));
            tbColli.BackgroundColor = (Color)Application.Current.Resources["BackColorColli"];
            tbColli.SetBinding(Button.CommandProperty, new Binding("SelectTransportProductPageCommand"));
            tbColli.CommandParameter = PickTypeCarouselData.PickTypeT.Colli;
            buttonGrid.Children.Add(tbColli);

            mainStack.Children.Add(buttonGrid);

            // Pick type carousel
            indicatorView = new IndicatorView();
            CarouselPackagingProduct = new CarouselView();
            CarouselPackagingProduct.SetBinding(ItemsView.ItemsSourceProperty, new Binding("PickTypes"));
            CarouselPackagingProduct.SetBinding(CarouselView.CurrentItemProperty, new Binding("CurrentPickType"));
            CarouselPackagingProduct.IndicatorView = indicatorView;
            CarouselPackagingProduct.Loop = false;
            CarouselPackagingProduct.HorizontalScrollBarVisibility = ScrollBarVisibility.Always;
            CarouselPackagingProduct.VerticalOptions = LayoutOptions.StartAndExpand;

            var pickTypeTemplateLoader = new PickTypeTemplate();
            var pickTypeTemplate = new DataTemplate(pickTypeTemplateLoader.LoadDataTemplate);
            pickTypeTemplateLoader.parentValues = new object[] { pickTypeTemplate, CarouselPackagingProduct, mainStack, this };
            pickTypeTemplateLoader.root = this;
            CarouselPackagingProduct.ItemTemplate = pickTypeTemplate;
            mainStack.Children.Add(CarouselPackagingProduct);

            indicatorView.IndicatorColor = Color.LightGray;
            indicatorView.SelectedIndicatorColor = Color.DarkGray;
            indicatorView.HorizontalOptions = LayoutOptions.Center;
            mainStack.Children.Add(indicatorView);

            // Status bar
            var statusGrid = new Grid();
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            statusGrid.Padding = new Thickness(3d, 3d, 3d, 3d);
            statusGrid.BackgroundColor = Color.LightGray;

            var transportMarker = new BoxView();
            Grid.SetColumn(transportMarker, 0);
            Grid.SetRow(transportMarker, 0);
            transportMarker.HeightRequest = 15d;
            transportMarker.SetBinding(VisualElement.BackgroundColorProperty, new Binding("TransportMarkerBackColor"));
            statusGrid.Children.Add(transportMarker);

            var transportMarkerLabel = new Label();
            Grid.SetColumn(transportMarkerLabel, 0);
            Grid.SetRow(transportMarkerLabel, 0);
            transportMarkerLabel.SetBinding(Label.TextProperty, new Binding("TransportMarkerText"));
            transportMarkerLabel.VerticalOptions = LayoutOptions.Center;
            transportMarkerLabel.HorizontalOptions = LayoutOptions.Center;
            statusGrid.Children.Add(transportMarkerLabel);

            var colloMarker = new BoxView();
            Grid.SetColumn(colloMarker, 1);
            Grid.SetRow(colloMarker, 0);
            colloMarker.HeightRequest = 15d;
            colloMarker.BackgroundColor = (Color)Application.Current.Resources["BackColorColli"];
            colloMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding("ColloAssignmentActive"));
            statusGrid.Children.Add(colloMarker);

            var createColloLabel = new Label();
            Grid.SetColumn(createColloLabel, 1);
            Grid.SetRow(createColloLabel, 0);
            createColloLabel.VerticalOptions = LayoutOptions.Center;
            createColloLabel.HorizontalOptions = LayoutOptions.Center;
            createColloLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPickRequestInstance"));
            var createColloSpan = new Span { Text = rscMessages.PickPage_lblColloName };
            var createColloTap = new TapGestureRecognizer();
            createColloTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CreateColloCommand"));
            createColloSpan.GestureRecognizers.Add(createColloTap);
            var createColloText = new FormattedString();
            createColloText.Spans.Add(createColloSpan);
            createColloLabel.FormattedText = createColloText;
            statusGrid.Children.Add(createColloLabel);

            var leasePackageMarker = new BoxView();
            Grid.SetColumn(leasePackageMarker, 2);
            Grid.SetRow(leasePackageMarker, 0);
            leasePackageMarker.HeightRequest = 15d;
            leasePackageMarker.BackgroundColor = (Color)Application.Current.Resources["BackColorLeasePackage"];
            leasePackageMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding("LeasePackageAssignmentActive"));
            statusGrid.Children.Add(leasePackageMarker);

            var createPackageLabel = new Label();
            Grid.SetColumn(createPackageLabel, 2);
            Grid.SetRow(createPackageLabel, 0);
            createPackageLabel.VerticalOptions = LayoutOptions.Center;
            createPackageLabel.HorizontalOptions = LayoutOptions.Center;
            createPackageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPickRequestInstance"));
            var createPackageSpan = new Span { Text = rscMessages.PickPage_lblPackageName };
            var createPackageTap = new TapGestureRecognizer();
            createPackageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CreateLeasePackageCommand"));
            createPackageSpan.GestureRecognizers.Add(createPackageTap);
            var createPackageText = new FormattedString();
            createPackageText.Spans.Add(createPackageSpan);
            createPackageLabel.FormattedText = createPackageText;
            statusGrid.Children.Add(createPackageLabel);

            var changesLabel = new Label();
            Grid.SetColumn(changesLabel, 3);
            Grid.SetRow(changesLabel, 0);
            changesLabel.HorizontalOptions = LayoutOptions.End;
            changesLabel.VerticalOptions = LayoutOptions.Center;
            changesLabel.Style = (Style)Application.Current.Resources["LabelButtonText"];
            var changesSpan = new Span();
            changesSpan.SetBinding(Span.TextProperty, new Binding("CntChanges"));
            var uploadTap = new TapGestureRecognizer();
            uploadTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("UploadCommand"));
            changesSpan.GestureRecognizers.Add(uploadTap);
            var changesText = new FormattedString();
            changesText.Spans.Add(changesSpan);
            changesLabel.FormattedText = changesText;
            statusGrid.Children.Add(changesLabel);

            mainStack.Children.Add(statusGrid);

            Content = mainStack;
        }

        /// <summary>
        /// One carousel item per pick type: the material, package and collo lists of the pick
        /// request, of which the item's type shows one.
        /// </summary>
        private sealed class PickTypeTemplate
        {
            internal object[] parentValues;
            /// <summary>
            /// Supplies the row templates, so it must be set before the carousel creates its first
            /// item.
            /// </summary>
            internal PickRequestPage root;

            /// <summary>
            /// Runs once per carousel item, so every item gets three fresh lists, two of which stay
            /// hidden.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var stack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 1d, Padding = new Thickness(0d, 5d, 0d, 0d) };
                stack.Children.Add(createList(root.CreateProductTemplate(), "TransportProducts", "MaterialsInTransportText", "SelectedTransportProduct", "TransportProductTappedCommand", nameof(PickTypeCarouselData.IsMaterialView)));
                stack.Children.Add(createList(root.CreateLeasePackageTemplate(), "LeasePackages", "LeasePackagesInTransportText", "SelectedLeasePackage", "LeasePackageTappedCommand", nameof(PickTypeCarouselData.IsLeasePackageView)));
                stack.Children.Add(createList(root.CreateColloTemplate(), "Colli", "ColliInTransportText", "SelectedCollo", "ColloTappedCommand", nameof(PickTypeCarouselData.IsColliView)));
                return new Frame { Style = (Style)Application.Current.Resources["frame5"], VerticalOptions = LayoutOptions.CenterAndExpand, Content = stack };
            }

            private static ListView createList(DataTemplate itemTemplate, string items, string header, string selected, string tapped, string visible)
            {
                var list = new ListView { HasUnevenRows = true, RowHeight = 80, ItemTemplate = itemTemplate };
                // The item paths go through PRPageModel because each list's binding context is the
                // carousel item.
                list.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding($"PRPageModel.{items}"));
                list.SetBinding(ListView.HeaderProperty, new Binding($"PRPageModel.{header}"));
                // TwoWay lets a selection made in the list flow back to the page model.
                list.SetBinding(ListView.SelectedItemProperty, new Binding($"PRPageModel.{selected}", BindingMode.TwoWay));
                // Unprefixed, so the visibility flag is read from the carousel item itself.
                list.SetBinding(VisualElement.IsVisibleProperty, new Binding(visible));
                // The converter reshapes the ItemTapped event args before they reach the bound
                // command.
                var tap = new Controls.EventToCommandBehavior { EventName = "ItemTapped", EventArgsConverter = (IValueConverter)Application.Current.Resources["ItemTappedConverter"] };
                tap.SetBinding(Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior.CommandProperty, new Binding($"PRPageModel.{tapped}"));
                list.Behaviors.Add(tap);
                return list;
            }
        }
    }
}
