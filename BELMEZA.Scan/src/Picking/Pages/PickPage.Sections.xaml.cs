/*
 * Builds the picking page's layout in code: three stacked sections for transport, collo and lease
 * package, all bound by path to the page's binding context. Each section has select and remove
 * command buttons, a two-way code entry and an info panel whose visibility comes from its own
 * page-model flag. The select button and code entry of each section turn light pink through a data
 * trigger while the selected item's Valid is false. Static helpers create the bound controls, so
 * the section methods only supply binding paths.
 */
using BELMEZA.Scan.Picking.PageModels;
using Xamarin.Forms;
using FreshMvvm;

namespace BELMEZA.Scan.Picking.Pages
{
    public partial class PickPage : FreshBaseContentPage
    {
        #region Layout - Sections

        View CreatePickSections()
        {
            // Children appear top to bottom in this order, so reordering them reorders the screen.
            return new StackLayout
            {
                Children =
                {
                    CreateTransportSection(),
                    CreateColloSection(),
                    CreateLeasePackageSection()
                }
            };
        }

        View CreateTransportSection()
        {
            // Only the Command is bound, so the button's enabled state follows the command's
            // CanExecute.
            var removeButton = CreateCommandButton(nameof(PickPageModel.RemoveTransportCommand));

            var selectButton = CreateCommandButton(nameof(PickPageModel.SelectTransportCommand));
            // While SelectedTransport is null the path yields no value, which never equals false,
            // so no highlight shows.
            AddInvalidTrigger(selectButton, "SelectedTransport.Valid");

            var code = CreateBoundEntry("SelectedTransport.Code");
            AddInvalidTrigger(code, "SelectedTransport.Valid");

            // The date and unload-place rows hide on their own Has flags, while the name and count
            // rows show whenever the panel is visible.
            var info = new StackLayout
            {
                Children =
                {
                    CreateBoundEntry("SelectedTransport.TransportName"),
                    CreateBoundLabel("SelectedTransport.SDtLoad", "SelectedTransport.HasDtLoad"),
                    CreateBoundEntry("SelectedTransport.PlaceUnload", "SelectedTransport.HasPlaceUnload"),
                    CreateBoundLabel("SelectedTransport.SCntWithMaterial")
                }
            };
            // Panel visibility depends on InfoTransportVisible, not on Valid, so an invalid
            // transport can still show its details.
            info.SetBinding(IsVisibleProperty, nameof(PickPageModel.InfoTransportVisible));

            // Unlike the collo and lease package sections, this section has no show button.
            return new StackLayout
            {
                Children = { selectButton, code, removeButton, info }
            };
        }

        View CreateColloSection()
        {
            var showButton = CreateCommandButton(nameof(PickPageModel.ShowColloCommand));
            var removeButton = CreateCommandButton(nameof(PickPageModel.RemoveColloCommand));

            var selectButton = CreateCommandButton(nameof(PickPageModel.SelectColloCommand));
            AddInvalidTrigger(selectButton, "SelectedCollo.Valid");

            var code = CreateBoundEntry("SelectedCollo.Code");
            AddInvalidTrigger(code, "SelectedCollo.Valid");

            var info = new StackLayout
            {
                Children =
                {
                    CreateBoundEntry("SelectedCollo.ColloName"),
                    CreateBoundLabel("SelectedCollo.SCnt"),
                    CreateBoundLabel("SelectedCollo.SSizeInside"),
                    CreateBoundLabel("SelectedCollo.SSizeOutside")
                }
            };
            // Visibility follows InfoColloVisible, independent of the collo's Valid flag.
            info.SetBinding(IsVisibleProperty, nameof(PickPageModel.InfoColloVisible));

            return new StackLayout
            {
                Children = { showButton, selectButton, code, removeButton, info }
            };
        }

        View CreateLeasePackageSection()
        {
            var showButton = CreateCommandButton(nameof(PickPageModel.ShowLeasePackageCommand));
            var removeButton = CreateCommandButton(nameof(PickPageModel.RemoveLeasePackageCommand));

            var selectButton = CreateCommandButton(nameof(PickPageModel.SelectLeasePackageCommand));
            AddInvalidTrigger(selectButton, "SelectedLeasePackage.Valid");

            var code = CreateBoundEntry("SelectedLeasePackage.Code");
            AddInvalidTrigger(code, "SelectedLeasePackage.Valid");

            var info = new StackLayout
            {
                Children =
                {
                    CreateBoundEntry("SelectedLeasePackage.Name")
                }
            };
            // The lease package panel holds a single name entry, shown while
            // InfoLeasePackageVisible is true.
            info.SetBinding(IsVisibleProperty, nameof(PickPageModel.InfoLeasePackageVisible));

            return new StackLayout
            {
                Children = { showButton, selectButton, code, removeButton, info }
            };
        }

        static Button CreateCommandButton(string commandPath)
        {
            var button = new Button();
            // With no Source, the binding resolves against the inherited BindingContext.
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        static Label CreateBoundLabel(string textPath, string visiblePath = null)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            // With no visiblePath, IsVisible keeps its default of true.
            if (visiblePath != null)
                label.SetBinding(IsVisibleProperty, visiblePath);
            return label;
        }

        /// <summary>
        /// TwoWay binding writes typed or scanned text back to Code.
        /// </summary>
        static Entry CreateBoundEntry(string textPath, string visiblePath = null)
        {
            var entry = new Entry();
            // The name and place entries are also two-way, so edits there write back whenever the
            // bound property has a setter.
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            if (visiblePath != null)
                entry.SetBinding(IsVisibleProperty, visiblePath);
            return entry;
        }

        static void AddInvalidTrigger(View view, string validPath)
        {
            // The trigger's target type must match the control, so view.GetType() supplies Button
            // or Entry at runtime. When Valid becomes true again, the setter is undone and the
            // previous background returns.
            view.Triggers.Add(new DataTrigger(view.GetType())
            {
                Binding = new Binding(validPath),
                Value = false,
                Setters =
                {
                    new Setter { Property = BackgroundColorProperty, Value = Color.LightPink }
                }
            });
        }

        #endregion
    }
}
