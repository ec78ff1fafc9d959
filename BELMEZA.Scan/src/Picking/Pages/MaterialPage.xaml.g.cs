using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Pages
{
public partial class MaterialPage : global::FreshMvvm.FreshBaseContentPage {
    private sealed partial class MaterialItemTemplate
    {
    internal object LoadDataTemplate()
    {
        var __frame0 = new global::Xamarin.Forms.Frame();
        __frame0.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "frame5")
        ;
        __frame0.VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;

        var __grid1 = new global::Xamarin.Forms.Grid {};

        __grid1.ColumnDefinitions = new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter ().ConvertFromInvariantString ("0.25*, 0.65*") as global::Xamarin.Forms.ColumnDefinitionCollection;
        __grid1.RowDefinitions = new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter ().ConvertFromInvariantString ("auto, auto, auto, auto, auto, auto") as global::Xamarin.Forms.RowDefinitionCollection;

        var __label2 = new global::Xamarin.Forms.Label {};

        __label2.SetValue (Grid.ColumnProperty, 0);
        __label2.SetValue (Grid.RowProperty, 0);
        __label2.SetValue (Grid.ColumnSpanProperty, 2);
        __label2.SetValue (Label.MaxLinesProperty, 2);
        __label2.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        __label2.SetBinding (Label.TextProperty, new Binding ("ProductCode")
        {
            TargetNullValue = rscMessages.MissingCode
        });
        __label2.SetBinding (Label.TextColorProperty, new Binding ("ItemColor"));
        __label2.SetValue (View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
        __grid1.Children.Add (__label2);

        var __label3 = new global::Xamarin.Forms.Label();

        __label3.SetValue (Grid.ColumnProperty, 0);
        __label3.SetValue (Grid.RowProperty, 1);
        __label3.SetValue (Grid.ColumnSpanProperty, 2);
        __label3.SetValue (VisualElement.HeightRequestProperty, 50d);
        __label3.SetValue (Label.MaxLinesProperty, 2);
        __label3.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        __label3.SetBinding (Label.TextProperty, new Binding ("ProductName"));
        __label3.SetValue (View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
        __grid1.Children.Add (__label3);

        var __image4 = new global::Xamarin.Forms.Image();

        __image4.SetValue (Grid.ColumnProperty, 0);
        __image4.SetValue (Grid.RowProperty, 2);
        __image4.SetValue (Grid.ColumnSpanProperty, 2);
        __image4.SetValue (Image.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
        __image4.SetValue (VisualElement.HeightRequestProperty, 150d);
        __image4.SetValue (VisualElement.WidthRequestProperty, 150d);
        __image4.SetBinding (Image.SourceProperty, new Binding ("ProductImage"));
        __image4.SetBinding (VisualElement.IsVisibleProperty, new Binding ("BindingContext.ShowProductImages",
            source: new RelativeBindingSource (RelativeBindingSourceMode.FindAncestor, typeof (MaterialPage))));
        __grid1.Children.Add (__image4);

        var __label5 = new global::Xamarin.Forms.Label();

        __label5.SetValue (Grid.ColumnProperty, 0);
        __label5.SetValue (Grid.RowProperty, 3);
        __label5.SetValue (Grid.ColumnSpanProperty, 2);
        __label5.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        __label5.SetBinding (Label.TextProperty, new Binding ("Description"));
        __label5.SetValue (View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
        __grid1.Children.Add (__label5);

        var __label6 = new global::Xamarin.Forms.Label();

        __label6.SetValue (Grid.ColumnProperty, 0);
        __label6.SetValue (Grid.RowProperty, 4);
        __label6.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "LabelText")
        ;
        __label6.SetValue (Label.TextProperty, rscMessages.MaterialPage_cnt);
        __grid1.Children.Add (__label6);

        var __label7 = new global::Xamarin.Forms.Label();

        __label7.SetValue (Grid.ColumnProperty, 1);
        __label7.SetValue (Grid.RowProperty, 4);
        __label7.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        __label7.SetBinding (Label.TextProperty, new Binding ("SCnt"));
        __label7.SetBinding (Label.TextColorProperty, new Binding ("CntColor"));
        __grid1.Children.Add (__label7);

        var __label8 = new global::Xamarin.Forms.Label();

        __label8.SetValue (Grid.ColumnProperty, 0);
        __label8.SetValue (Grid.RowProperty, 5);
        __label8.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "LabelText")
        ;
        __label8.SetValue (Label.TextProperty, rscMessages.MaterialPage_storeLocation);
        __grid1.Children.Add (__label8);

        var __label9 = new global::Xamarin.Forms.Label();

        __label9.SetValue (Grid.ColumnProperty, 1);
        __label9.SetValue (Grid.RowProperty, 5);
        __label9.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "InfoText")
        ;
        __label9.SetBinding (Label.TextProperty, new Binding ("StoreLocation"));
        __grid1.Children.Add (__label9);

        var __scrollView0 = new global::Xamarin.Forms.ScrollView {};

        __scrollView0.Content = __grid1;

        __frame0.Content = __scrollView0;

        return __frame0;
    }
    }
}
}
