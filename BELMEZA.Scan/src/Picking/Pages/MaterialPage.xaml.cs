/*
 * Builds the material page's view tree in code: toolbar items, scanner entry, material carousel,
 * quantity controls and transport bar, bound by property name to the page model's BindingContext.
 */
using FreshMvvm;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Pages
{
    public partial class MaterialPage : FreshBaseContentPage
    {
        /// <summary>
        /// Throws InvalidCastException if the resource is missing or has another type.
        /// </summary>
        private static T StaticResource<T>(string key)
        {
            // Only the application dictionary is read; the page's own Resources are not searched
            // here.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds the page in code; bindings resolve against the page model's BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            page = this;
            this.SetBinding(Page.TitleProperty, "PageHeader");

            tlbAdd = new ToolbarItem
            {
                Text = rscMessages.PickPage_Upload,
                Order = ToolbarItemOrder.Secondary
            };
            tlbAdd.SetBinding(MenuItem.CommandProperty, "UploadCommand");
            ToolbarItems.Add(tlbAdd);

            mmiFixScanEvalInteractive = new ToolbarItem
            {
                Text = rscMessages.PickRequestPage_FixScanEvalInteractive,
                Order = ToolbarItemOrder.Secondary
            };
            mmiFixScanEvalInteractive.SetBinding(MenuItem.CommandProperty, "ToggleFixScanEvalInteractive");
            mmiFixScanEvalInteractive.SetBinding(MenuItem.IsDestructiveProperty, "IsPackageProduct");
            ToolbarItems.Add(mmiFixScanEvalInteractive);

            var sortItem = new ToolbarItem
            {
                Text = rscMessages.SelectSort,
                Order = ToolbarItemOrder.Secondary
            };
            sortItem.SetBinding(MenuItem.CommandProperty, "SortCommand");
            ToolbarItems.Add(sortItem);

            mmiPrintPackageLabel = new ToolbarItem
            {
                Text = rscMessages.PrintPackageLabel,
                IconImageSource = ImageSource.FromFile("ic_shortcut_print_magenta.png"),
                Order = ToolbarItemOrder.Secondary
            };
            mmiPrintPackageLabel.SetBinding(MenuItem.CommandProperty, "PrintPackageLabelCommand");
            ToolbarItems.Add(mmiPrintPackageLabel);

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Style = StaticResource<Style>("PrimaryStack"),
                VerticalOptions = LayoutOptions.Start
            };
            var switchStyle = new Style(typeof(Switch)) { BasedOn = StaticResource<Style>("DW_switch") };
            content.Resources = new ResourceDictionary { switchStyle };

            // Scanner input
            var scanGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var scannerEntry = new Entry
            {
                Style = StaticResource<Style>("ScannerEntry"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true
            };
            scannerEntry.SetBinding(Entry.TextProperty, "ScannerCode");
            scannerEntry.SetBinding(Entry.PlaceholderProperty, "EntryBarCodePlaceholder");
            scannerEntry.SetBinding(Entry.ReturnCommandProperty, "EntryCodeReturnCommand");
            scanGrid.Children.Add(scannerEntry, 0, 0);

            var scanEvalSwitch = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            scanEvalSwitch.SetBinding(Switch.IsToggledProperty, new Binding("ScanEvalInteractive", BindingMode.TwoWay));
            scanEvalSwitch.SetBinding(VisualElement.IsEnabledProperty, "ScanEvalInteractiveEnabled");
            scanEvalSwitch.SetBinding(VisualElement.IsVisibleProperty, "IsTransportProduct");
            scanGrid.Children.Add(scanEvalSwitch, 1, 0);

            content.Children.Add(scanGrid);

            // Materials
            indicatorView = new IndicatorView
            {
                IndicatorColor = Color.LightGray,
                SelectedIndicatorColor = Color.DarkGray,
                HorizontalOptions = LayoutOptions.Center
            };

            CarouselMaterial = new CarouselView
            {
                IndicatorView = indicatorView,
                Loop = false,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                VerticalOptions = LayoutOptions.Start
            };
            CarouselMaterial.SetBinding(ItemsView.ItemsSourceProperty, "Materials");
            CarouselMaterial.SetBinding(CarouselView.CurrentItemProperty, "CurrentMaterial");

            var materialTemplateLoader = new MaterialItemTemplate { root = this };
            var materialTemplate = new DataTemplate(materialTemplateLoader.LoadDataTemplate);
            materialTemplateLoader.parentValues = new object[] { materialTemplate, CarouselMaterial, content, this };
            CarouselMaterial.ItemTemplate = materialTemplate;

            content.Children.Add(CarouselMaterial);
            content.Children.Add(indicatorView);

            // Quantity input
            var quantityFrame = new Frame
            {
                Style = StaticResource<Style>("frame5"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var quantityStack = new StackLayout { Orientation = StackOrientation.Vertical };

            var targetLabel = new Label();
            targetLabel.SetBinding(Label.TextProperty, "LabelTarget");
            quantityStack.Children.Add(targetLabel);

            var quantityGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var processedLabel = new Label { Style = StaticResource<Style>("InfoText") };
            processedLabel.SetBinding(Label.TextColorProperty, "MaterialProcessedTextColor");
            processedLabel.SetBinding(Label.TextProperty, "MaterialProcessedText");
            Grid.SetColumnSpan(processedLabel, 6);
            quantityGrid.Children.Add(processedLabel, 0, 0);

            var quantityUnitLabel = new Label
            {
                Style = StaticResource<Style>("LabelText"),
                VerticalOptions = LayoutOptions.Center
            };
            quantityUnitLabel.SetBinding(Label.TextProperty, "LabelTextQuantityUnit");
            quantityGrid.Children.Add(quantityUnitLabel, 0, 1);

            var allButton = new ImageButton
            {
                Style = StaticResource<Style>("CheckButton"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            allButton.SetBinding(ImageButton.CommandProperty, "AllCommand");
            quantityGrid.Children.Add(allButton, 1, 1);

            var incrementButton = new ImageButton
            {
                Style = StaticResource<Style>("UpButton"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            incrementButton.SetBinding(ImageButton.CommandProperty, "IncrementCommand");
            quantityGrid.Children.Add(incrementButton, 2, 1);

            var decrementButton = new ImageButton
            {
                Style = StaticResource<Style>("DownButton"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            decrementButton.SetBinding(ImageButton.CommandProperty, "DecrementCommand");
            quantityGrid.Children.Add(decrementButton, 3, 1);

            var addCntEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true,
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.End
            };
            addCntEntry.SetBinding(Entry.TextProperty, "AddCnt");
            quantityGrid.Children.Add(addCntEntry, 4, 1);

            var addButton = new ImageButton
            {
                Style = StaticResource<Style>("StandardImageButton"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            addButton.SetBinding(ImageButton.SourceProperty, "AddButtonImage");
            addButton.SetBinding(ImageButton.CommandProperty, "AddCommand");
            quantityGrid.Children.Add(addButton, 5, 1);

            quantityStack.Children.Add(quantityGrid);
            quantityFrame.Content = quantityStack;
            content.Children.Add(quantityFrame);

            // Transport bar
            var transportGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20) }
                },
                Padding = new Thickness(3, 3, 3, 3),
                BackgroundColor = Color.LightGray
            };
            transportGrid.SetBinding(VisualElement.IsVisibleProperty, "IsTransportProduct");

            var transportMarker = new BoxView { HeightRequest = 15 };
            transportMarker.SetBinding(VisualElement.BackgroundColorProperty, "TransportMarkerBackColor");
            transportGrid.Children.Add(transportMarker, 0, 0);

            var transportMarkerLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            transportMarkerLabel.SetBinding(Label.TextProperty, "TransportMarkerText");
            transportGrid.Children.Add(transportMarkerLabel, 0, 0);

            var colloMarker = new BoxView
            {
                HeightRequest = 15,
                BackgroundColor = StaticResource<Color>("BackColorColli")
            };
            colloMarker.SetBinding(VisualElement.IsVisibleProperty, "ColloAssignmentActive");
            transportGrid.Children.Add(colloMarker, 1, 0);

            var colloTap = new TapGestureRecognizer();
            colloTap.SetBinding(TapGestureRecognizer.CommandProperty, "CreateColloCommand");
            var colloSpan = new Span { Text = rscMessages.PickPage_lblColloName };
            colloSpan.GestureRecognizers.Add(colloTap);
            var colloLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FormattedText = new FormattedString { Spans = { colloSpan } }
            };
            colloLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPickRequestInstance");
            transportGrid.Children.Add(colloLabel, 1, 0);

            var packageMarker = new BoxView
            {
                HeightRequest = 15,
                BackgroundColor = StaticResource<Color>("BackColorLeasePackage")
            };
            packageMarker.SetBinding(VisualElement.IsVisibleProperty, "LeasePackageAssignmentActive");
            transportGrid.Children.Add(packageMarker, 2, 0);

            var packageTap = new TapGestureRecognizer();
            packageTap.SetBinding(TapGestureRecognizer.CommandProperty, "CreateLeasePackageCommand");
            var packageSpan = new Span { Text = rscMessages.PickPage_lblPackageName };
            packageSpan.GestureRecognizers.Add(packageTap);
            var packageLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FormattedText = new FormattedString { Spans = { packageSpan } }
            };
            packageLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPickRequestInstance");
            transportGrid.Children.Add(packageLabel, 2, 0);

            var uploadTap = new TapGestureRecognizer();
            uploadTap.SetBinding(TapGestureRecognizer.CommandProperty, "UploadCommand");
            var changesSpan = new Span();
            changesSpan.SetBinding(Span.TextProperty, "CntChanges");
            changesSpan.GestureRecognizers.Add(uploadTap);
            var changesLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Style = StaticResource<Style>("LabelButtonText"),
                FormattedText = new FormattedString { Spans = { changesSpan } }
            };
            transportGrid.Children.Add(changesLabel, 3, 0);

            content.Children.Add(transportGrid);

            Content = content;
        }
    }
}
