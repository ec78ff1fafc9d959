/*
 * Builds the picking screen's scanner, project and transport controls in code and binds each one
 * by property path to the page's binding context, so that the page model supplies all text,
 * visibility, enabled state and commands. The constructor loads the XAML first, then creates and
 * binds the controls and places them into two XAML-declared panels, and finally fills a third
 * panel with the pick sections. Besides that the page exposes two background colours read from
 * application resources and lets callers remove one toolbar item.
 */
using FreshMvvm;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Pages
{
    public partial class PickPage : FreshBaseContentPage
    {
        /// <summary>
        /// The order matters: InitializeComponent assigns the XAML-named fields panelPickRequest,
        /// panelTransport and panelSections, so BuildBindings and the next line would hit null
        /// fields if run before it.
        /// </summary>
        public PickPage()
        {
            InitializeComponent();
            BuildBindings();
            panelSections.Content = CreatePickSections();
        }

        /// <summary>
        /// The page models pass these colours on as the background of the transport and pick
        /// request pages they open.
        /// </summary>
        public Color ColorTransport => (Color)Application.Current.Resources["BackColorTransport"];
        /// <summary>
        /// The resource indexer throws if the key is missing, and the cast throws if the stored
        /// value is not a Color.
        /// </summary>
        public Color ColorPickRequest => (Color)Application.Current.Resources["BackColorPickRequest"];

        /// <summary>
        /// Removes the XAML toolbar item from the page; calling it again when the item is already
        /// gone just finds nothing to remove.
        /// </summary>
        internal void hideMmiShowChangeLog()
        {
            this.ToolbarItems.Remove(mmiShowChangeLog);
        }

        /// <summary>
        /// No binding gets an explicit source here, so every path resolves against the binding
        /// context each control inherits once it is attached under the page.
        /// </summary>
        private void BuildBindings()
        {
            var entryCode = new Entry();
            entryCode.SetBinding(Entry.TextProperty, "ScannerCode");
            entryCode.SetBinding(Entry.PlaceholderProperty, "EntryBarCodePlaceholder");
            entryCode.SetBinding(Entry.ReturnCommandProperty, "EntryCodeReturnCommand");

            var tbiInfo = new Button();
            tbiInfo.SetBinding(Button.CommandProperty, "ToggleInfoCommand");

            var tbiOptions = new Button();
            tbiOptions.SetBinding(Button.CommandProperty, "RemoveProjectCommand");
            // The remove button is enabled only while the selected project reports Valid as true.
            tbiOptions.SetBinding(VisualElement.IsEnabledProperty, "SelectedProject.Valid");

            var panelProject = new StackLayout();
            var projectTap = new TapGestureRecognizer();
            projectTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectProjectCommand");
            panelProject.GestureRecognizers.Add(projectTap);

            var lblProject = new Label();
            lblProject.SetBinding(Label.TextProperty, "SelectedProject.Code");

            var lblProjectName = new Label();
            lblProjectName.SetBinding(Label.TextProperty, "SelectedProject.Name");

            var imgProjectLogo = new Image();
            imgProjectLogo.SetBinding(Image.SourceProperty, "SelectedProject.LogoImage");
            imgProjectLogo.SetBinding(VisualElement.IsVisibleProperty, "SelectedProject.HasLogo");

            var panelInfo = new StackLayout();
            panelInfo.SetBinding(VisualElement.IsVisibleProperty, "InfoVisible");

            var panelInfoDtPick = new StackLayout();
            panelInfoDtPick.SetBinding(VisualElement.IsVisibleProperty, "SelectedProject.HasDtPick");

            var lblProjectInfoDtPick = new Label();
            lblProjectInfoDtPick.SetBinding(Label.TextProperty, "SelectedProject.SDtPick");

            // The whole transport panel shares its visibility path with the project's pick-date
            // info panel, so both show and hide together.
            this.panelTransport.SetBinding(VisualElement.IsVisibleProperty, "SelectedProject.HasDtPick");

            var tbiTrEdit = new Button();
            tbiTrEdit.SetBinding(Button.CommandProperty, "EditPickRequestCommand");

            var tbiTrRemove = new Button();
            tbiTrRemove.SetBinding(Button.CommandProperty, "RemovePickRequestCommand");
            tbiTrRemove.SetBinding(VisualElement.IsEnabledProperty, "SelectedPickRequest.Valid");

            var panelTrSelect = new StackLayout();
            var transportTap = new TapGestureRecognizer();
            transportTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectPickRequestCommand");
            panelTrSelect.GestureRecognizers.Add(transportTap);

            var lblTrCode = new Label();
            lblTrCode.SetBinding(Label.TextProperty, "SelectedPickRequest.Code");

            var panelTrDetails = new StackLayout();
            // The transport details, including the options button, stay hidden until the selected
            // pick request is valid.
            panelTrDetails.SetBinding(VisualElement.IsVisibleProperty, "SelectedPickRequest.Valid");

            var panelTrInfo = new StackLayout();
            panelTrInfo.SetBinding(VisualElement.IsVisibleProperty, "InfoPickRequestVisible");

            var lblTrName = new Label();
            lblTrName.SetBinding(Label.TextProperty, "SelectedPickRequest.TransportName");

            var lblTrInfoDtPick = new Label();
            lblTrInfoDtPick.SetBinding(VisualElement.IsVisibleProperty, "SelectedPickRequest.HasDtPick");
            lblTrInfoDtPick.SetBinding(Label.TextProperty, "SelectedPickRequest.SDtPick");

            // The separator binds to the same flag as the pick-date label above it, so it never
            // shows alone.
            var sepTrDtCount = new BoxView();
            sepTrDtCount.SetBinding(VisualElement.IsVisibleProperty, "SelectedPickRequest.HasDtPick");

            var lblTrDestination = new Label();
            lblTrDestination.SetBinding(VisualElement.IsVisibleProperty, "SelectedPickRequest.HasPlaceUnload");
            lblTrDestination.SetBinding(Label.TextProperty, "SelectedPickRequest.PlaceUnload");

            var sepTrDestination = new BoxView();
            // The same pairing holds here for the destination label and its separator.
            sepTrDestination.SetBinding(VisualElement.IsVisibleProperty, "SelectedPickRequest.HasPlaceUnload");

            var lblTrPackCount = new Label();
            lblTrPackCount.SetBinding(Label.TextProperty, "SelectedPickRequest.SCntWithMaterial");

            var tbiShowOptions = new Button();
            tbiShowOptions.SetBinding(Button.CommandProperty, "EditTransportCommand");

            // Controls are attached only after all their bindings are set, and the order of the
            // Add calls is the order they appear in each stack.
            panelProject.Children.Add(lblProject);
            panelProject.Children.Add(lblProjectName);
            panelProject.Children.Add(imgProjectLogo);

            panelInfoDtPick.Children.Add(lblProjectInfoDtPick);
            panelInfo.Children.Add(panelInfoDtPick);

            panelTrSelect.Children.Add(lblTrCode);

            panelTrInfo.Children.Add(lblTrName);
            panelTrInfo.Children.Add(lblTrInfoDtPick);
            panelTrInfo.Children.Add(sepTrDtCount);
            panelTrInfo.Children.Add(lblTrDestination);
            panelTrInfo.Children.Add(sepTrDestination);
            panelTrInfo.Children.Add(lblTrPackCount);

            panelTrDetails.Children.Add(panelTrInfo);
            panelTrDetails.Children.Add(tbiShowOptions);

            // The scanner entry comes first in this panel, followed by the info and remove
            // buttons, the tappable project block and the info block.
            this.panelPickRequest.Children.Add(entryCode);
            this.panelPickRequest.Children.Add(tbiInfo);
            this.panelPickRequest.Children.Add(tbiOptions);
            this.panelPickRequest.Children.Add(panelProject);
            this.panelPickRequest.Children.Add(panelInfo);

            // The edit and remove buttons sit above the tappable pick request code and its
            // details.
            this.panelTransport.Children.Add(tbiTrEdit);
            this.panelTransport.Children.Add(tbiTrRemove);
            this.panelTransport.Children.Add(panelTrSelect);
            this.panelTransport.Children.Add(panelTrDetails);
        }
    }
}
