/*
 * Builds, in code, the row template for collo items on the pick request page. CreateColloTemplate
 * wraps CreateColloCell in a DataTemplate, and each cell shows the item's Code above a four-row
 * grid with name, package count and inside and outside sizes, all bound to the row's item. The
 * grid's visibility is bound through the page to its BindingContext, so a single InfoVisible flag
 * shows or hides details in every row together. Styles and colours come from FindStaticResource,
 * which checks the page's resources before the application's.
 */
using BELMEZA.Scan.Picking.PageModels;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Models;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    public partial class PickRequestPage : FreshBaseContentPage
    {
        private DataTemplate CreateColloTemplate()
        {
            // Passing the factory method rather than a built cell lets the template create a fresh
            // set of views for each row.
            return new DataTemplate(CreateColloCell);
        }

        private object CreateColloCell()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1d,
                Padding = new Thickness(5d)
            };

            var codeLabel = new Label
            {
                Style = (Style)FindStaticResource("InfoText")
            };
            // When Code is null the label shows the missing-code message instead of an empty line.
            codeLabel.SetBinding(Label.TextProperty, new Binding("Code") { TargetNullValue = rscMessages.MissingCode });
            // Casting to Color needs the Primary resource to exist, since a null lookup result
            // cannot be unboxed to the struct.
            codeLabel.TextColor = (Color)FindStaticResource("Primary");
            layout.Children.Add(codeLabel);

            var infoGrid = new Grid
            {
                Style = (Style)FindStaticResource("gridInfo")
            };
            // Four auto rows hold the name, count, inside size and outside size at rows 0 to 3.
            infoGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("auto, auto, auto, auto"));
            // Setting the source to the page makes the path resolve against the page's
            // BindingContext, not the row item, so one page-model flag drives all rows.
            infoGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.InfoVisible", source: this));

            var colloNameLabel = new Label
            {
                Style = (Style)FindStaticResource("InfoText")
            };
            Grid.SetColumn(colloNameLabel, 0);
            Grid.SetRow(colloNameLabel, 0);
            // Spanning both columns gives the name the full width above the caption and value
            // pairs.
            Grid.SetColumnSpan(colloNameLabel, 2);
            colloNameLabel.SetBinding(Label.TextProperty, new Binding("ColloName"));
            infoGrid.Children.Add(colloNameLabel);

            var countCaptionLabel = new Label
            {
                Text = rscMessages.PickPage_lblCountPackage,
                Style = (Style)FindStaticResource("LabelText")
            };
            Grid.SetColumn(countCaptionLabel, 0);
            Grid.SetRow(countCaptionLabel, 1);
            infoGrid.Children.Add(countCaptionLabel);

            var countLabel = new Label();
            Grid.SetColumn(countLabel, 1);
            Grid.SetRow(countLabel, 1);
            // OneWay bindings keep these values display-only, so nothing typed here flows back to
            // the item.
            countLabel.SetBinding(Label.TextProperty, new Binding("SCnt", BindingMode.OneWay));
            countLabel.Style = (Style)FindStaticResource("InfoText");
            countLabel.HorizontalOptions = LayoutOptions.Start;
            infoGrid.Children.Add(countLabel);

            var insideCaptionLabel = new Label
            {
                Style = (Style)FindStaticResource("LabelText"),
                Text = rscMessages.ColliInside_size,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(insideCaptionLabel, 0);
            Grid.SetRow(insideCaptionLabel, 2);
            infoGrid.Children.Add(insideCaptionLabel);

            var insideLabel = new Label
            {
                Style = (Style)FindStaticResource("LabelText")
            };
            Grid.SetColumn(insideLabel, 1);
            Grid.SetRow(insideLabel, 2);
            insideLabel.SetBinding(Label.TextProperty, new Binding("SSizeInside", BindingMode.OneWay));
            infoGrid.Children.Add(insideLabel);

            var outsideCaptionLabel = new Label
            {
                Style = (Style)FindStaticResource("LabelText"),
                Text = rscMessages.ColliOutside_size,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(outsideCaptionLabel, 0);
            Grid.SetRow(outsideCaptionLabel, 3);
            infoGrid.Children.Add(outsideCaptionLabel);

            var outsideLabel = new Label
            {
                Style = (Style)FindStaticResource("LabelText")
            };
            Grid.SetColumn(outsideLabel, 1);
            Grid.SetRow(outsideLabel, 3);
            outsideLabel.SetBinding(Label.TextProperty, new Binding("SSizeOutside", BindingMode.OneWay));
            infoGrid.Children.Add(outsideLabel);

            layout.Children.Add(infoGrid);

            // The layout is wrapped in a ViewCell because a list row template must produce a cell,
            // not a bare view.
            return new ViewCell { View = layout };
        }

        /// <summary>
        /// Page resources are searched first, so a page key shadows an application key of the same
        /// name; if neither dictionary has the key, null is returned.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
