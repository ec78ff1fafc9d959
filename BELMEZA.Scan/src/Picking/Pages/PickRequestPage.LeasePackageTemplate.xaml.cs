/*
 * Builds the list-row template for lease packages on the pick request page in code rather than
 * XAML. Each row is a ViewCell that stacks a horizontal header above a two-row info grid. The
 * header holds the item's code and an image shown when IsOnCollo is true. Styles and colors come
 * from GetResource, which checks the page's own resources before the application's. Most bindings
 * read from the row's item, but the grid's visibility reads from the page's BindingContext, so one
 * page-level flag shows or hides the info on every row.
 */
using FreshMvvm;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BELMEZA.Scan.Picking.PageModels;
using BELMEZA.Scan.Picking.Models;

namespace BELMEZA.Scan.Picking.Pages
{
    /// <summary>
    /// PickRequestPage - content page PickOrder detail,
    /// ItemsSource is LeasePackages
    /// </summary>

    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class PickRequestPage : FreshBaseContentPage
    {
        /// <summary>
        /// Row template for a LeasePackage
        /// </summary>
        private DataTemplate CreateLeasePackageTemplate()
        {
            // The factory lambda runs once per cell the list creates, so each row gets its own
            // controls, and resource lookups happen when a row is built.
            return new DataTemplate(() =>
            {
                var codeLabel = new Label
                {
                    Style = (Style)GetResource("InfoText"),
                    TextColor = (Color)GetResource("Primary"),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // When Code is null, the row shows the MissingCode message instead of an empty
                // label.
                codeLabel.SetBinding(Label.TextProperty, new Binding("Code") { TargetNullValue = rscMessages.MissingCode });

                var colloImage = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = ImageSource.FromFile("ic_shortcut_dashboard_mini.png")
                };
                colloImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOnCollo"));

                var headerStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                headerStack.Children.Add(codeLabel);
                headerStack.Children.Add(colloImage);

                var infoGrid = new Grid
                {
                    Style = (Style)GetResource("gridInfo"),
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // Passing source: this makes the path resolve against the page instead of the row
                // item, so InfoVisible is read from the page model and applies to every row at
                // once.
                infoGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.InfoVisible", source: this));

                var nameLabel = new Label
                {
                    Style = (Style)GetResource("InfoText"),
                    MaxLines = 2,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                Grid.SetColumn(nameLabel, 0);
                // The name takes row 0 across both columns, leaving row 1 for the count or
                // black-box text.
                Grid.SetColumnSpan(nameLabel, 2);
                Grid.SetRow(nameLabel, 0);
                infoGrid.Children.Add(nameLabel);

                var countCaptionLabel = new Label
                {
                    Text = rscMessages.PickPage_lblCountPackageProduct,
                    Style = (Style)GetResource("LabelText")
                };
                // The caption and the count in column 1 share the IsPackable binding, so they
                // appear and disappear together.
                countCaptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPackable"));
                Grid.SetColumn(countCaptionLabel, 0);
                Grid.SetRow(countCaptionLabel, 1);
                infoGrid.Children.Add(countCaptionLabel);

                var countLabel = new Label
                {
                    Style = (Style)GetResource("InfoText"),
                    MaxLines = 2,
                    HorizontalOptions = LayoutOptions.Start
                };
                countLabel.SetBinding(Label.TextProperty, new Binding("SCnt"));
                countLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPackable"));
                Grid.SetColumn(countLabel, 1);
                Grid.SetRow(countLabel, 1);
                infoGrid.Children.Add(countLabel);

                var blackBoxLabel = new Label
                {
                    Text = rscMessages.BlackBoxPackage,
                    Style = (Style)GetResource("LabelText")
                };
                blackBoxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBlackBox"));
                Grid.SetColumn(blackBoxLabel, 0);
                Grid.SetRow(blackBoxLabel, 1);
                // This label sits in the same row 1 cells as the count caption and count; the
                // IsBlackBox and IsPackable flags decide which text is visible.
                Grid.SetColumnSpan(blackBoxLabel, 2);
                infoGrid.Children.Add(blackBoxLabel);

                var rowStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 1,
                    Padding = new Thickness(5)
                };
                rowStack.Children.Add(headerStack);
                rowStack.Children.Add(infoGrid);

                return new ViewCell { View = rowStack };
            });
        }

        /// <summary>
        /// Returns the value for key from the page's Resources when present, otherwise from
        /// Application.Current.Resources; callers cast the result, so the stored value must be a
        /// Style or Color as each call expects.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            // The ResourceDictionary indexer throws KeyNotFoundException if the key is in neither
            // dictionary.
            return Application.Current.Resources[key];
        }
    }
}
