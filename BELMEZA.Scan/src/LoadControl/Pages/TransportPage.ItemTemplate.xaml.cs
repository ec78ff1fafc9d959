/*
 * Builds in code the list row for transport items: each row is a ViewCell whose horizontal stack
 * shows the transport code and a change marker on the left and an info grid on the right. Labels
 * and the marker bind to the row's own item. Grid visibility and the tap and long-press commands
 * bind through the page's BindingContext, so they reach the page model instead. Colors and styles
 * come from the page resources first, then from the application resources.
 */
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.LoadControl.PageModels;
using FreshMvvm;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BELMEZA.Scan.LoadControl.Pages
{
    /// <summary>
    /// Страница "Выбор транспорта"
    /// </summary>
    public partial class TransportPage : FreshBaseContentPage
    {
        /// <summary>
        /// If the page has no such key, the application dictionary's indexer is used, with no
        /// further fallback value.
        /// </summary>
        object FindStaticResource(string key) =>
            Resources != null && Resources.TryGetValue(key, out var value)
                ? value
                : Application.Current.Resources[key];

        /// <summary>
        /// The factory runs once for each cell the list creates, so every row gets its own
        /// controls. A resource of the wrong type fails its Color or Style cast at that point.
        /// </summary>
        DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            var codeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)FindStaticResource("Primary")
            };
            codeLabel.SetBinding(Label.TextProperty, nameof(Transport.Code));

            var modifiedImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "ic_change_history.png"
            };
            // The marker image is visible only while the item's ItemsModified is true.
            modifiedImage.SetBinding(VisualElement.IsVisibleProperty, nameof(Transport.ItemsModified));

            var nameLabel = new Label
            {
                Style = (Style)FindStaticResource("InfoText")
            };
            // The name spans both columns of the first row. Load date (column 0) and unload place
            // (column 1) share the second row below it.
            Grid.SetColumn(nameLabel, 0);
            Grid.SetColumnSpan(nameLabel, 2);
            Grid.SetRow(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, nameof(Transport.TransportName));

            var loadDateLabel = new Label
            {
                Style = (Style)FindStaticResource("InfoText")
            };
            Grid.SetColumn(loadDateLabel, 0);
            Grid.SetRow(loadDateLabel, 1);
            loadDateLabel.SetBinding(Label.TextProperty, nameof(Transport.SDtLoad));

            var unloadPlaceLabel = new Label
            {
                Style = (Style)FindStaticResource("InfoText")
            };
            Grid.SetColumn(unloadPlaceLabel, 1);
            Grid.SetRow(unloadPlaceLabel, 1);
            unloadPlaceLabel.SetBinding(Label.TextProperty, nameof(Transport.PlaceUnload));

            var infoGrid = new Grid
            {
                Style = (Style)FindStaticResource("gridInfo"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children =
                {
                    nameLabel,
                    loadDateLabel,
                    unloadPlaceLabel
                }
            };
            // The binding source is the page, so this path reads the page model rather than the
            // Transport item. One InfoVisible flag therefore shows or hides the grid in every row
            // at once.
            infoGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext." + nameof(TransportPageModel.InfoVisible), source: this));

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 1,

                Padding = new Thickness(5),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            codeLabel,
                            modifiedImage
                        }
                    },
                    infoGrid
                }
            };
            layout.SetBinding(TouchEffect.CommandProperty,
                new Binding("BindingContext." + nameof(TransportPageModel.TransportPressCommand), source: this));
            // "." passes the row's Transport item itself as the parameter, so the page model knows
            // which row was tapped.
            layout.SetBinding(TouchEffect.CommandParameterProperty, ".");
            layout.SetBinding(TouchEffect.LongPressCommandProperty,
                new Binding("BindingContext." + nameof(TransportPageModel.TransportLongPressCommand), source: this));
            layout.SetBinding(TouchEffect.LongPressCommandParameterProperty, ".");
            // The long-press command fires after a 300 ms hold; a shorter touch runs the tap
            // command.
            layout.SetValue(TouchEffect.LongPressDurationProperty, 300);

            return new ViewCell
            {
                View = layout
            };
        });

        private TransportPage page;
        private ToolbarItem tlbAdd;

        /// <summary>
        /// The transport row of the list, built by LoadDataTemplate.
        /// </summary>
        private sealed class TransportItemTemplate
        {
            internal object[] parentValues;
            internal TransportPage root;

            /// <summary>
            /// Runs the page's template factory once and returns the resulting row view as an
            /// object.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadDataTemplate().CreateContent();
        }
    }
}
