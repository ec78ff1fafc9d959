/*
 * Builds the view for one material in the page's list, in code: a styled Frame holds a ScrollView,
 * which holds a two-column Grid with six auto-height rows. Rows 0 to 3 span both columns and show
 * the product code, name, image and description. Rows 4 and 5 each pair a caption with a value,
 * for the count and the store location. Item data comes from bindings on the item, while the
 * image's visibility comes from the enclosing MaterialPage's binding context.
 */
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Pages
{
public partial class MaterialPage : global::FreshMvvm.FreshBaseContentPage {
    private sealed partial class MaterialItemTemplate
    {
    /// <summary>
    /// Builds a new tree of views on each call and keeps no fields between calls, so each item gets
    /// its own elements.
    /// </summary>
    internal object LoadDataTemplate()
    {
        var frame = new global::Xamarin.Forms.Frame();
        // A dynamic resource is looked up by key and followed at run time, so the frame picks up
        // changes to that resource after it is built.
        frame.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "frame5")
        ;
        frame.VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;

        var grid = new global::Xamarin.Forms.Grid {};

        // Star widths are shares of the width: 0.25 and 0.65 out of a total of 0.9. On a 360-unit
        // card, that gives columns of 100 and 260 units.
        grid.ColumnDefinitions = new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter ().ConvertFromInvariantString ("0.25*, 0.65*") as global::Xamarin.Forms.ColumnDefinitionCollection;
        // Each auto row is as tall as its tallest child.
        grid.RowDefinitions = new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter ().ConvertFromInvariantString ("auto, auto, auto, auto, auto, auto") as global::Xamarin.Forms.RowDefinitionCollection;

        var productCodeLabel = new global::Xamarin.Forms.Label {};

        productCodeLabel.SetValue (Grid.ColumnProperty, 0);
        productCodeLabel.SetValue (Grid.RowProperty, 0);
        productCodeLabel.SetValue (Grid.ColumnSpanProperty, 2);
        productCodeLabel.SetValue (Label.MaxLinesProperty, 2);
        productCodeLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        // When ProductCode is null, TargetNullValue shows the localized missing-code text instead;
        // an empty string is shown as it is.
        productCodeLabel.SetBinding (Label.TextProperty, new Binding ("ProductCode")
        {
            TargetNullValue = rscMessages.MissingCode
        });
        productCodeLabel.SetBinding (Label.TextColorProperty, new Binding ("ItemColor"));
        productCodeLabel.SetValue (View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
        grid.Children.Add (productCodeLabel);

        var productNameLabel = new global::Xamarin.Forms.Label();

        productNameLabel.SetValue (Grid.ColumnProperty, 0);
        productNameLabel.SetValue (Grid.RowProperty, 1);
        productNameLabel.SetValue (Grid.ColumnSpanProperty, 2);
        // A fixed height of 50 with at most two lines keeps name rows the same height whether the
        // name is short or wraps.
        productNameLabel.SetValue (VisualElement.HeightRequestProperty, 50d);
        productNameLabel.SetValue (Label.MaxLinesProperty, 2);
        productNameLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        productNameLabel.SetBinding (Label.TextProperty, new Binding ("ProductName"));
        productNameLabel.SetValue (View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
        grid.Children.Add (productNameLabel);

        var productImage = new global::Xamarin.Forms.Image();

        productImage.SetValue (Grid.ColumnProperty, 0);
        productImage.SetValue (Grid.RowProperty, 2);
        productImage.SetValue (Grid.ColumnSpanProperty, 2);
        productImage.SetValue (Image.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
        productImage.SetValue (VisualElement.HeightRequestProperty, 150d);
        productImage.SetValue (VisualElement.WidthRequestProperty, 150d);
        productImage.SetBinding (Image.SourceProperty, new Binding ("ProductImage"));
        // FindAncestor walks up the visual tree to the MaterialPage that holds this item and reads
        // ShowProductImages from that page's BindingContext. This lets one page-level setting show
        // or hide the image on every item, while the image's own BindingContext stays the item.
        productImage.SetBinding (VisualElement.IsVisibleProperty, new Binding ("BindingContext.ShowProductImages",
            source: new RelativeBindingSource (RelativeBindingSourceMode.FindAncestor, typeof (MaterialPage))));
        grid.Children.Add (productImage);

        var descriptionLabel = new global::Xamarin.Forms.Label();

        descriptionLabel.SetValue (Grid.ColumnProperty, 0);
        descriptionLabel.SetValue (Grid.RowProperty, 3);
        descriptionLabel.SetValue (Grid.ColumnSpanProperty, 2);
        descriptionLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        descriptionLabel.SetBinding (Label.TextProperty, new Binding ("Description"));
        descriptionLabel.SetValue (View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
        grid.Children.Add (descriptionLabel);

        var cntCaptionLabel = new global::Xamarin.Forms.Label();

        cntCaptionLabel.SetValue (Grid.ColumnProperty, 0);
        cntCaptionLabel.SetValue (Grid.RowProperty, 4);
        cntCaptionLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "LabelText")
        ;
        // Captions are set once from resource strings, not bound, so they stay the same for every
        // item.
        cntCaptionLabel.SetValue (Label.TextProperty, rscMessages.MaterialPage_cnt);
        grid.Children.Add (cntCaptionLabel);

        var cntLabel = new global::Xamarin.Forms.Label();

        cntLabel.SetValue (Grid.ColumnProperty, 1);
        cntLabel.SetValue (Grid.RowProperty, 4);
        cntLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        cntLabel.SetBinding (Label.TextProperty, new Binding ("SCnt"));
        cntLabel.SetBinding (Label.TextColorProperty, new Binding ("CntColor"));
        grid.Children.Add (cntLabel);

        var storeLocationCaptionLabel = new global::Xamarin.Forms.Label();

        storeLocationCaptionLabel.SetValue (Grid.ColumnProperty, 0);
        storeLocationCaptionLabel.SetValue (Grid.RowProperty, 5);
        storeLocationCaptionLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "LabelText")
        ;
        storeLocationCaptionLabel.SetValue (Label.TextProperty, rscMessages.MaterialPage_storeLocation);
        grid.Children.Add (storeLocationCaptionLabel);

        var storeLocationLabel = new global::Xamarin.Forms.Label();

        storeLocationLabel.SetValue (Grid.ColumnProperty, 1);
        storeLocationLabel.SetValue (Grid.RowProperty, 5);
        storeLocationLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        storeLocationLabel.SetBinding (Label.TextProperty, new Binding ("StoreLocation"));
        grid.Children.Add (storeLocationLabel);

        // The grid is wrapped in a ScrollView so that content taller than the card's space can
        // scroll instead of being cut off.
        var scrollView = new global::Xamarin.Forms.ScrollView {};

        scrollView.Content = grid;

        frame.Content = scrollView;

        return frame;
    }
    }
}
}
