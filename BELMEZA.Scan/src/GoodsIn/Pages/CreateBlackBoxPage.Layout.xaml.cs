/*
 * Builds the page's controls in code and binds them to view-model properties and commands by path:
 * a scanner entry, a scrollable package form, photo buttons beside an image preview, a description
 * editor and a footer create link. Styles are looked up by key, first in the page's own resource
 * dictionary and then in the application's.
 */
using FreshMvvm;
using Xamarin.Forms;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    public partial class CreateBlackBoxPage : FreshBaseContentPage
    {
        /// <summary>
        /// Local styles are added before any later lookup of their keys, so the start button's
        /// style can be based on "DW_buttonWide".
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            var rootLayout = new StackLayout { Resources = resources };

            var switchStyle = new Style(typeof(Switch))
            {
                BasedOn = (Style)FindStaticResource(resources, "DW_switch")
            };
            resources.Add(switchStyle);

            var buttonWideStyle = new Style(typeof(Button))
            {
                BasedOn = (Style)FindStaticResource(resources, "DW_button")
            };
            buttonWideStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 5, 0, 0) });
            resources.Add("DW_buttonWide", buttonWideStyle);

            var startBlackBoxStyle = new Style(typeof(Button))
            {
                BasedOn = (Style)FindStaticResource(resources, "DW_buttonWide")
            };
            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.DarkSeaGreen });
            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindStaticResource(resources, "ButtonDisabled") });
            disabledState.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = FindStaticResource(resources, "TextButtonDisabled") });
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(normalState);
            commonStates.States.Add(disabledState);
            startBlackBoxStyle.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = new VisualStateGroupList { commonStates }
            });
            resources.Add("DW_buttonStartBlackBox", startBlackBoxStyle);

            Title = rscMessages.CreateBlackBoxPageHeader;

            rootLayout.Orientation = StackOrientation.Vertical;
            rootLayout.Style = (Style)FindStaticResource(resources, "PrimaryStack");
            rootLayout.VerticalOptions = LayoutOptions.Start;
            rootLayout.Padding = new Thickness(20, 10);

            // Scanner input
            var scannerGrid = new Grid { Style = (Style)FindStaticResource(resources, "gridScanner") };
            var scannerEntry = new Entry
            {
                Style = (Style)FindStaticResource(resources, "ScannerEntry"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true
            };
            Grid.SetColumn(scannerEntry, 0);
            Grid.SetRow(scannerEntry, 0);
            Grid.SetColumnSpan(scannerEntry, 3);
            scannerEntry.SetBinding(Entry.TextProperty, "ScannerCode");
            scannerEntry.SetBinding(Entry.PlaceholderProperty, "EntryBarCodePlaceholder");
            scannerEntry.SetBinding(Entry.ReturnCommandProperty, "EntryCodeReturnCommand");
            scannerGrid.Children.Add(scannerEntry);
            rootLayout.Children.Add(scannerGrid);

            var nullableStringConverter = (IValueConverter)FindStaticResource(resources, "NullableStringConverter");
            var nullableDoubleConverter = (IValueConverter)FindStaticResource(resources, "NullableDoubleConverter");

            var scrollContent = new StackLayout();

            // Package data
            var packageGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("0.3*,0.25*,0.25*,0.25*"),
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto,auto,auto,auto,auto,auto,auto,auto,auto,auto"),
                RowSpacing = 0
            };

            packageGrid.Children.Add(CreateFieldLabel(resources, rscMessages.CreateBlackBox_Name, 0, 0));
            var nameEntry = CreateBoundEntry("BlackBoxPackage.LeasePackageName", nullableStringConverter, 1, 0);
            Grid.SetColumnSpan(nameEntry, 3);
            packageGrid.Children.Add(nameEntry);

            packageGrid.Children.Add(CreateFieldLabel(resources, rscMessages.CreateBlackBox_Code, 0, 1));
            var codeEntry = CreateBoundEntry("BlackBoxPackageCode", nullableStringConverter, 1, 1);
            Grid.SetColumnSpan(codeEntry, 3);
            packageGrid.Children.Add(codeEntry);

            packageGrid.Children.Add(CreateFieldLabel(resources, rscMessages.CreateBlackBox_Size, 0, 2));
            var widthEntry = CreateBoundEntry("BlackBoxPackage.WGross", nullableDoubleConverter, 1, 2);
            widthEntry.Keyboard = Keyboard.Numeric;
            widthEntry.SetBinding(Entry.ReturnCommandProperty, "SizeChangedCommand");
            packageGrid.Children.Add(widthEntry);

            var heightEntry = CreateBoundEntry("BlackBoxPackage.HGross", nullableDoubleConverter, 2, 2);
            heightEntry.Keyboard = Keyboard.Numeric;
            heightEntry.SetBinding(Entry.ReturnCommandProperty, "SizeChangedCommand");
            packageGrid.Children.Add(heightEntry);

            var lengthEntry = CreateBoundEntry("BlackBoxPackage.LGross", nullableDoubleConverter, 3, 2);
            lengthEntry.Keyboard = Keyboard.Numeric;
            lengthEntry.SetBinding(Entry.ReturnCommandProperty, "SizeChangedCommand");
            packageGrid.Children.Add(lengthEntry);

            packageGrid.Children.Add(CreateFieldLabel(resources, rscMessages.CreateBlackBox_Volume, 0, 3));
            var volumeEntry = CreateBoundEntry("VolGross", nullableDoubleConverter, 1, 3);
            volumeEntry.Keyboard = Keyboard.Numeric;
            packageGrid.Children.Add(volumeEntry);

            packageGrid.Children.Add(CreateFieldLabel(resources, rscMessages.CreateBlackBox_Stackable, 2, 3));
            var stackableSwitch = new Switch
            {
                Style = (Style)FindStaticResource(resources, "DW_switch"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(stackableSwitch, 3);
            Grid.SetRow(stackableSwitch, 3);
            stackableSwitch.SetBinding(Switch.IsToggledProperty, new Binding("BlackBoxPackage.Stackable", BindingMode.TwoWay));
            packageGrid.Children.Add(stackableSwitch);

            packageGrid.Children.Add(CreateFieldLabel(resources, rscMessages.CreateBlackBox_Weight, 0, 4));
            var weightEntry = CreateBoundEntry("BlackBoxPackage.WeightGross", nullableDoubleConverter, 1, 4);
            weightEntry.Keyboard = Keyboard.Numeric;
            packageGrid.Children.Add(weightEntry);

            scrollContent.Children.Add(packageGrid);

            // Photo
            var logoGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("0.1*,0.9*"),
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto,auto,auto,auto")
            };

            logoGrid.Children.Add(CreateLogoButton(resources, "CameraButton", "TakeFotoCommand", 0));
            logoGrid.Children.Add(CreateLogoButton(resources, "FileButton", "SelectFotoCommand", 1));
            var resizeButton = CreateLogoButton(resources, "FitScreenButton", "ResizeLogoCommand", 2);
            resizeButton.SetBinding(VisualElement.IsVisibleProperty, "ResizeLogoVisible");
            logoGrid.Children.Add(resizeButton);
            logoGrid.Children.Add(CreateLogoButton(resources, "ClearButton", "ClearLogoCommand", 3));

            var logoImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 200,
                VerticalOptions = LayoutOptions.Center
            };
            logoImage.SetBinding(Image.SourceProperty, "ShowLogo");
            var logoFrame = new Frame
            {
                Style = (Style)FindStaticResource(resources, "frame5"),
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = logoImage
            };
            Grid.SetColumn(logoFrame, 1);
            Grid.SetRow(logoFrame, 0);
            Grid.SetRowSpan(logoFrame, 4);
            logoGrid.Children.Add(logoFrame);

            scrollContent.Children.Add(logoGrid);

            // Description and supplier code
            var detailsGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("0.25*,0.25*,0.25*,0.25*"),
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto,auto,auto,auto,auto,auto,auto,auto,auto,auto"),
                RowSpacing = 0
            };

            var descriptionEditor = new Editor
            {
                Style = (Style)FindStaticResource(resources, "TextEditor"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Editor)),
                HeightRequest = 100,
                MaxLength = 512,
                Placeholder = rscMessages.EnterDescription
            };
            Grid.SetColumn(descriptionEditor, 0);
            Grid.SetRow(descriptionEditor, 0);
            Grid.SetColumnSpan(descriptionEditor, 4);
            descriptionEditor.SetBinding(Editor.TextProperty, new Binding("BlackBoxPackage.LeasePackageDescription", BindingMode.TwoWay, nullableStringConverter));
            detailsGrid.Children.Add(descriptionEditor);

            detailsGrid.Children.Add(CreateFieldLabel(resources, rscMessages.CreateBlackBox_SupplierPackageCode, 0, 1));
            var supplierCodeEntry = CreateBoundEntry("BlackBoxPackage.SupplierPackageCode", nullableStringConverter, 1, 1);
            Grid.SetColumnSpan(supplierCodeEntry, 3);
            supplierCodeEntry.Placeholder = rscMessages.CreateBlackBox_SupplierPackageCodePlaceholder;
            detailsGrid.Children.Add(supplierCodeEntry);

            scrollContent.Children.Add(detailsGrid);

            rootLayout.Children.Add(new ScrollView { Content = scrollContent });

            // Footer with create link
            var createLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindStaticResource(resources, "LabelButtonText")
            };
            createLabel.SetBinding(VisualElement.IsVisibleProperty, "CanCreateBlackBox");
            var createSpan = new Span();
            createSpan.SetBinding(Span.TextProperty, "CreateText");
            var createTap = new TapGestureRecognizer();
            createTap.SetBinding(TapGestureRecognizer.CommandProperty, "CreateBlackBoxCommand");
            createSpan.GestureRecognizers.Add(createTap);
            var createText = new FormattedString();
            createText.Spans.Add(createSpan);
            createLabel.FormattedText = createText;

            var footerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            footerLayout.Children.Add(createLabel);

            var footerFrame = new Frame
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(0),
                Content = footerLayout
            };
            rootLayout.Children.Add(footerFrame);

            Content = rootLayout;
        }

        private static object FindStaticResource(ResourceDictionary localResources, string key)
        {
            if (localResources.TryGetValue(key, out var value))
                return value;
            // Looked up only when the local dictionary lacks the key; throws if neither dictionary
            // has it.
            return Application.Current.Resources[key];
        }

        private static Label CreateFieldLabel(ResourceDictionary resources, string text, int column, int row)
        {
            var label = new Label
            {
                Style = (Style)FindStaticResource(resources, "LabelText"),
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(label, column);
            Grid.SetRow(label, row);
            return label;
        }

        private static Entry CreateBoundEntry(string path, IValueConverter converter, int column, int row)
        {
            var entry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true
            };
            // No mode is given, so the binding uses the Text property's default two-way mode.
            entry.SetBinding(Entry.TextProperty, new Binding(path, converter: converter));
            Grid.SetColumn(entry, column);
            Grid.SetRow(entry, row);
            return entry;
        }

        private static ImageButton CreateLogoButton(ResourceDictionary resources, string styleKey, string commandPath, int row)
        {
            var button = new ImageButton
            {
                Style = (Style)FindStaticResource(resources, styleKey),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(button, 0);
            Grid.SetRow(button, row);
            button.SetBinding(ImageButton.CommandProperty, commandPath);
            return button;
        }
    }
}
