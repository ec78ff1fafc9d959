/*
 * Sets up the pick-request page's code-behind: it fills two size pickers with the letters C, S, M
 * and L, sets the item template for the collo list, and gives a count picker a fixed list of collo
 * entries. Picker choices act on the PickRequestPageModel held in BindingContext. When the model
 * collo's size matches BarcodeHelper.SIN_COLLO, its count is cleared, and then the model's select
 * command runs. Choosing an outside size also copies that size into the collo behind each
 * PickerOutside found in the list cells and into every entry of the count picker's list.
 */
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.PageModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickRequestPage : FreshMvvm.FreshBaseContentPage
    {
        public PickRequestPage()
        {
            // InitializeComponent must run first, because it assigns the named XAML controls
            // (_listView and the pickers) that the rest of the constructor uses.
            InitializeComponent();

            // The template is set in code, so every row gets the grid built by CreateColloTemplate
            // instead of a XAML template.
            _listView.ItemTemplate = CreateColloTemplate();

            // IN

            colloSizeInsidePicker.Items.Add("C");
            // The order sets the indexes, so SelectedIndex 0 is C and 3 is L.
            colloSizeInsidePicker.Items.Add("S");
            colloSizeInsidePicker.Items.Add("M");
            colloSizeInsidePicker.Items.Add("L");

            // The event fires on every change of SelectedIndex, including a change back to -1.
            colloSizeInsidePicker.SelectedIndexChanged += (sender, args) =>
            {
                // -1 means no item is selected, and the pattern match skips all work while
                // BindingContext is not a PickRequestPageModel.
                if (colloSizeInsidePicker.SelectedIndex != -1 && BindingContext is PickRequestPageModel model)
                {
                    // This reads the inside size already stored on the model collo; this handler
                    // never assigns SSizeInside itself.
                    if (model.Collo.SSizeInside == BarcodeHelper.SIN_COLLO)
                    {
                        // The count is cleared to an empty string, not to null.
                        model.Collo.SCnt = "";
                    }

                    // The command parameter is one of the letter strings added above, e.g. "M" for
                    // index 2.
                    model.SelectInsideCommand.Execute(colloSizeInsidePicker.SelectedItem);
                }
            };

            // OUT

            colloSizeOutsidePicker.Items.Add("C");
            colloSizeOutsidePicker.Items.Add("S");
            colloSizeOutsidePicker.Items.Add("M");
            colloSizeOutsidePicker.Items.Add("L");

            // The model is updated before the loops below, so they copy the new value rather than
            // the old one.
            colloSizeOutsidePicker.SelectedIndexChanged += (sender, args) =>
            {
                if (colloSizeOutsidePicker.SelectedIndex != -1 && BindingContext is PickRequestPageModel model)
                {
                    // Items holds strings, so index 3 gives "L" here.
                    model.Collo.SSizeOutside = colloSizeOutsidePicker.SelectedItem.ToString();

                    if (model.Collo.SSizeOutside == BarcodeHelper.SIN_COLLO)
                    {
                        // The count is cleared just as in the inside handler, but here the check
                        // uses the size that was just assigned.
                        model.Collo.SCnt = "";
                    }

                    // Each templated cell is cast to ViewCell, which is the type
                    // CreateColloTemplate returns.
                    foreach (ViewCell viewCell in _listView.TemplatedItems)
                    {
                        // Each cell is built as a Grid, so the grids among its children are
                        // searched for the picker.
                        foreach (Grid grid in viewCell.View.GetChildElements(new Point()).OfType<Grid>())
                        {
                            var picker = grid.GetChildElements(new Point()).FindByType<Picker>("PickerOutside");

                            if (picker != null)
                            {
                                // The picker's BindingContext is the collo item that its row is
                                // bound to.
                                var collo = (picker.BindingContext as Collo);

                                // This keeps each row's outside size equal to the size chosen for
                                // the page.
                                collo.SSizeOutside = model.Collo.SSizeOutside;
                            }
                        }
                    }

                    // The next line treats this picker's ItemsSource as a List<Collo>, the type
                    // the constructor gives colloSCntPicker, and replaces the default "S" outside
                    // size on every one of its entries.
                    var colloSCntPicker = listView.FindByType<Picker>("colloSCntPicker", 0);

                    (colloSCntPicker.ItemsSource as List<Collo>).ForEach(collo => collo.SSizeOutside = model.Collo.SSizeOutside);

                    // The command runs last, after the model, the rows and the count list already
                    // hold the new size.
                    model.SelectOutsideCommand.Execute(colloSizeOutsidePicker.SelectedItem);
                }
            };

            // SCNT

            colloSCntPicker.ItemsSource = new List<Collo>
            {
                new Collo{ Code = "C#", ColloName = BarcodeHelper.SCNT_COLLO, SCnt = BarcodeHelper.SCNT_COLLO, SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C002", ColloName = "02", SCnt = "02", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C003", ColloName = "03", SCnt = "03", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C004", ColloName = "04", SCnt = "04", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C005", ColloName = "05", SCnt = "05", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C006", ColloName = "06", SCnt = "06", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C007", ColloName = "07", SCnt = "07", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C008", ColloName = "08", SCnt = "08", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C009", ColloName = "09", SCnt = "09", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C010", ColloName = "10", SCnt = "10", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C011", ColloName = "11", SCnt = "11", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "C012", ColloName = "12", SCnt = "12", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T", ColloName = BarcodeHelper.STOT_COLLO, SCnt= BarcodeHelper.SCNT_COLLO , SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T001", ColloName = "01", SCnt = "1", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T002", ColloName = "02", SCnt = "2", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T003", ColloName = "03", SCnt = "3", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T004", ColloName = "04", SCnt = "4", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T005", ColloName = "05", SCnt = "5", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T006", ColloName = "06", SCnt = "6", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T007", ColloName = "07", SCnt = "7", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T008", ColloName = "08", SCnt = "8", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T009", ColloName = "09", SCnt = "9", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"},
                new Collo{ Code = "T010", ColloName = "10", SCnt = "10", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S" },
                new Collo{ Code = "T011", ColloName = "11", SCnt = "11", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S" },
                new Collo{ Code = "T012", ColloName = "12", SCnt = "12", SSizeInside=BarcodeHelper.SIN_COLLO, SSizeOutside="S"}
            };
        }

        // Row layout for a collo: editable code and name, read-only count and sizes

        private static DataTemplate CreateColloTemplate()
        {
            // The factory runs once per cell, so each row gets its own controls and no controls
            // are shared between rows.
            return new DataTemplate(() =>
            {
                var codeEntry = new Entry();
                // TwoWay mode makes edits in the entry write back to the row collo's Code.
                codeEntry.SetBinding(Entry.TextProperty, nameof(Collo.Code), BindingMode.TwoWay);

                var colloNameEntry = new Entry();
                colloNameEntry.SetBinding(Entry.TextProperty, nameof(Collo.ColloName), BindingMode.TwoWay);

                var sCntLabel = new Label();
                // The labels use the default binding mode and only display their values.
                sCntLabel.SetBinding(Label.TextProperty, nameof(Collo.SCnt));

                var sSizeInsideLabel = new Label();
                sSizeInsideLabel.SetBinding(Label.TextProperty, nameof(Collo.SSizeInside));

                var sSizeOutsideLabel = new Label();
                sSizeOutsideLabel.SetBinding(Label.TextProperty, nameof(Collo.SSizeOutside));

                // The grid has no column definitions, so columns come from the Add calls below:
                // (column, row) puts code, name, count, inside and outside in columns 0 to 4 of
                // row 0.
                var grid = new Grid();

                grid.Children.Add(codeEntry, 0, 0);
                grid.Children.Add(colloNameEntry, 1, 0);
                grid.Children.Add(sCntLabel, 2, 0);
                grid.Children.Add(sSizeInsideLabel, 3, 0);
                grid.Children.Add(sSizeOutsideLabel, 4, 0);

                // Wrapping the grid in a ViewCell is what lets the outside handler cast each
                // templated item to ViewCell and read its View.
                return new ViewCell { View = grid };
            });
        }
    }
}
