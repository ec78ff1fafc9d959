/*
 * Builds the row template for transport products, where each row shows the product code, the
 * product name, and a count beside its unit. The labels bind to the item's properties, so a row's
 * text and colour follow whichever product the cell is showing. The DataTemplate calls its factory
 * once for each cell it creates, so every row gets its own labels and bindings.
 */
using BELMEZA.Scan.Picking.Models;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    public partial class PickRequestPage : FreshMvvm.FreshBaseContentPage
    {
        private DataTemplate CreateProductTemplate()
        {
            // Bindings here have no source, so they resolve against the cell's BindingContext,
            // which is the item shown in that row.
            return new DataTemplate(() =>
            {
                var codeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // TargetNullValue replaces only a null ProductCode with the missing-code message;
                // an empty string still shows as blank.
                codeLabel.SetBinding(Label.TextProperty, new Binding(nameof(TransportProduct.ProductCode))
                {
                    TargetNullValue = rscMessages.MissingCode
                });
                // Code and name both bind ItemColor, so the two lines always share one tint.
                codeLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TransportProduct.ItemColor)));

                var codeRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                codeRow.Children.Add(codeLabel);

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(TransportProduct.ProductName)));
                nameLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TransportProduct.ItemColor)));

                var countLabel = new Label();
                countLabel.SetBinding(Label.TextProperty, new Binding(nameof(TransportProduct.Cnt)));

                var unitLabel = new Label();
                unitLabel.SetBinding(Label.TextProperty, new Binding(nameof(TransportProduct.UnitName)));

                // With Cnt 12 and UnitName "kg", the row reads "12 kg", with 5 units of space
                // between the two labels.
                var quantityRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5d
                };
                quantityRow.Children.Add(countLabel);
                quantityRow.Children.Add(unitLabel);

                // Keeps the three rows 1 unit apart and pads the whole cell by 5 units on every
                // side.
                var content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 1d,
                    Padding = new Thickness(5d)
                };
                content.Children.Add(codeRow);
                content.Children.Add(nameLabel);
                content.Children.Add(quantityRow);

                return new ViewCell
                {
                    View = content
                };
            });
        }
    }
}
