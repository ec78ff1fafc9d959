/*
 * Builds the goods-in screen entirely in code. Controls and toolbar items are bound by property
 * path to the page's BindingContext, and the GoodsInPageModel property names are taken through
 * nameof. The constructor runs InitializeComponent, which adds the toolbar items through
 * addToolbarItem and then stacks the project/transport view and the other sections inside a scroll
 * view. Dotted paths such as SelectedProject.Valid follow nested properties, so headers, remove
 * buttons and info panels react to whatever selection the model exposes.
 */
using BELMEZA.Scan.GoodsIn.PageModels;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("GoodsIn\\Pages\\GoodsInPage.xaml")]
    public partial class GoodsInPage : FreshBaseContentPage
    {
        /// <summary>
        /// Set once in InitializeComponent so that hideMmiShowChangeLog can later remove exactly
        /// this item and leave the other toolbar items in place.
        /// </summary>
        private ToolbarItem mmiShowChangeLog;

        public GoodsInPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page in code from the project/transport and purchase document views and the
        /// toolbar of the page model's commands.
        /// </summary>
        private void InitializeComponent()
        {
            Title = rscMessages.GoodsInPageHeader;

            addToolbarItem(rscMessages.PickPage_Upload, nameof(GoodsInPageModel.UploadCommand), ToolbarItemOrder.Primary);
            addToolbarItem(rscMessages.Requery, nameof(GoodsInPageModel.RequeryCommand), ToolbarItemOrder.Secondary);
            addToolbarItem(rscMessages.TransportRemoveAll, nameof(GoodsInPageModel.RemoveAllCommand), ToolbarItemOrder.Secondary);
            addToolbarItem(rscMessages.ShowDocuments, nameof(GoodsInPageModel.LoadTransportDocuments), ToolbarItemOrder.Secondary);
            addToolbarItem(rscMessages.PurchaseDocumentPageHeader, nameof(GoodsInPageModel.LoadPurchaseLinks), ToolbarItemOrder.Secondary);
            mmiShowChangeLog = addToolbarItem(rscMessages.showlog, nameof(GoodsInPageModel.ShowChangeLog), ToolbarItemOrder.Secondary);

            var btnStartBlackBox = new Button { Text = rscMessages.CreateBlackBoxPageHeader, Style = (Style)Application.Current.Resources["DW_button"] };
            btnStartBlackBox.SetBinding(Button.CommandProperty, nameof(GoodsInPageModel.StartBlackBoxPageCommand));

            var lblChanges = new Label { Style = (Style)Application.Current.Resources["LabelButtonText"] };
            lblChanges.SetBinding(Label.TextProperty, nameof(GoodsInPageModel.CntChangesText));
            var uploadTap = new TapGestureRecognizer();
            uploadTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(GoodsInPageModel.UploadCommand));
            lblChanges.GestureRecognizers.Add(uploadTap);

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Style = (Style)Application.Current.Resources["PrimaryStack"],
                    Children = { CreateProjectAndTransportView(), CreateTransportView(), CreatePurchaseDocumentView(), btnStartBlackBox, lblChanges }
                }
            };
        }

        /// <summary>
        /// The Command is bound by path rather than assigned, so it resolves against whatever
        /// BindingContext the page has and follows it when that changes. The item is returned so a
        /// caller can keep a reference, as done for the change-log entry.
        /// </summary>
        private ToolbarItem addToolbarItem(string text, string commandPath, ToolbarItemOrder order)
        {
            var item = new ToolbarItem { Text = text, Order = order };
            item.SetBinding(MenuItem.CommandProperty, commandPath);
            ToolbarItems.Add(item);
            return item;
        }

        /// <summary>
        /// ToolbarItems is a list, so removing an item that is no longer in it, as on a second
        /// call, just returns false and changes nothing.
        /// </summary>
        internal void hideMmiShowChangeLog()
        {
            this.ToolbarItems.Remove(mmiShowChangeLog);
        }

        private View CreateProjectAndTransportView()
        {
            // Text binding is two-way by Entry default, so typed or scanned input flows into
            // ScannerCode, and pressing return invokes EntryCodeReturnCommand.
            var entryCode = new Entry();
            entryCode.SetBinding(Entry.TextProperty, nameof(GoodsInPageModel.ScannerCode));
            entryCode.SetBinding(Entry.PlaceholderProperty, nameof(GoodsInPageModel.EntryBarCodePlaceholder));
            entryCode.SetBinding(Entry.ReturnCommandProperty, nameof(GoodsInPageModel.EntryCodeReturnCommand));

            // This recognizer is attached to projectHeader together with selectProjectTap, so the
            // header carries two tap commands.
            var infoTap = new TapGestureRecognizer();
            infoTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(GoodsInPageModel.ToggleInfoCommand));

            // Project
            var btnRemoveProject = new Button { Text = "X" };
            btnRemoveProject.SetBinding(Button.CommandProperty, nameof(GoodsInPageModel.RemoveProjectCommand));
            // The remove button shares the Valid flag with projectHeader, so both appear and
            // disappear together.
            btnRemoveProject.SetBinding(IsVisibleProperty, "SelectedProject.Valid");

            var selectProjectTap = new TapGestureRecognizer();
            selectProjectTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(GoodsInPageModel.SelectProjectCommand));

            var lblProjectCode = new Label();
            lblProjectCode.SetBinding(Label.TextProperty, "SelectedProject.Code");

            var lblProjectName = new Label();
            lblProjectName.SetBinding(Label.TextProperty, "SelectedProject.Name");

            var imgProjectLogo = new Image();
            imgProjectLogo.SetBinding(Image.SourceProperty, "SelectedProject.LogoImage");
            // HasLogo hides the image when there is no logo, so an empty image does not sit in the
            // header row.
            imgProjectLogo.SetBinding(IsVisibleProperty, "SelectedProject.HasLogo");

            var projectHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblProjectCode, lblProjectName, imgProjectLogo }
            };
            projectHeader.GestureRecognizers.Add(selectProjectTap);
            projectHeader.GestureRecognizers.Add(infoTap);
            projectHeader.SetBinding(IsVisibleProperty, "SelectedProject.Valid");

            var lblDtRuntimeCaption = new Label { Text = "Runtime" };
            // Each caption and its value label bind visibility to the same Has flag, so they
            // always show or hide as a pair; status and type follow the same pattern.
            lblDtRuntimeCaption.SetBinding(IsVisibleProperty, "SelectedProject.HasDtRuntime");
            var lblDtRuntime = new Label();
            lblDtRuntime.SetBinding(Label.TextProperty, "SelectedProject.SDtRuntime");
            lblDtRuntime.SetBinding(IsVisibleProperty, "SelectedProject.HasDtRuntime");

            var lblProjectStatusCaption = new Label { Text = "Status" };
            lblProjectStatusCaption.SetBinding(IsVisibleProperty, "SelectedProject.HasProjectStatus");
            var lblProjectStatus = new Label();
            lblProjectStatus.SetBinding(Label.TextProperty, "SelectedProject.ProjectStatusName");
            lblProjectStatus.SetBinding(IsVisibleProperty, "SelectedProject.HasProjectStatus");

            var lblProjectTypeCaption = new Label { Text = "Type" };
            lblProjectTypeCaption.SetBinding(IsVisibleProperty, "SelectedProject.HasProjectType");
            var lblProjectType = new Label();
            lblProjectType.SetBinding(Label.TextProperty, "SelectedProject.ProjectTypeName");
            lblProjectType.SetBinding(IsVisibleProperty, "SelectedProject.HasProjectType");

            var projectInfo = new StackLayout
            {
                Children =
                {
                    lblDtRuntimeCaption, lblDtRuntime,
                    lblProjectStatusCaption, lblProjectStatus,
                    lblProjectTypeCaption, lblProjectType
                }
            };
            // This parent stack hides all its children. A detail line is therefore visible only
            // when InfoVisible and that line's own Has flag are both true.
            projectInfo.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.InfoVisible));

            // Transport
            var btnRemoveTransport = new Button { Text = "X" };
            btnRemoveTransport.SetBinding(Button.CommandProperty, nameof(GoodsInPageModel.RemoveTransportCommand));
            btnRemoveTransport.SetBinding(IsVisibleProperty, "SelectedTransport.Valid");

            var selectTransportTap = new TapGestureRecognizer();
            selectTransportTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(GoodsInPageModel.SelectTransportCommand));

            var lblTransportCode = new Label();
            lblTransportCode.SetBinding(Label.TextProperty, "SelectedTransport.Code");

            var transportHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblTransportCode }
            };
            transportHeader.GestureRecognizers.Add(selectTransportTap);
            transportHeader.SetBinding(IsVisibleProperty, "SelectedTransport.Valid");

            var lblTransportName = new Label();
            lblTransportName.SetBinding(Label.TextProperty, "SelectedTransport.TransportName");

            // This caption is shown only when SelectedTransport.HasDtLoad is true.
            var lblDtLoadCaption = new Label { Text = "Load" };
            lblDtLoadCaption.SetBinding(IsVisibleProperty, "SelectedTransport.HasDtLoad");

            var transportInfo = new StackLayout
            {
                Children = { lblTransportName, lblDtLoadCaption }
            };
            // Gated by InfoTransportVisible, which is separate from the project's InfoVisible, so
            // the two info blocks can be shown independently.
            transportInfo.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.InfoTransportVisible));

            // The order sets the screen layout: the code entry sits on top, and each remove button
            // is placed above the header and info block it belongs to.
            return new StackLayout
            {
                Children =
                {
                    entryCode,
                    btnRemoveProject, projectHeader, projectInfo,
                    btnRemoveTransport, transportHeader, transportInfo
                }
            };
        }
    }
}
