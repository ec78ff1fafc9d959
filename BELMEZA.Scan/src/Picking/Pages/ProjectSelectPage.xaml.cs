/*
 * Xamarin.Forms page whose compiled XAML holds a project list, with a method that brings a chosen
 * project into view.
 */
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.PageModels;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectSelectPage : FreshBaseContentPage
    {
        public ProjectSelectPage()
        {
            // Builds the XAML elements, including LstProjectSelect, which scrollTo relies on.
            InitializeComponent();
        }

        public void scrollTo(Project project)
        {
            // Scrolls only as far as needed to show the item, without animation.
            this.LstProjectSelect.ScrollTo(project, ScrollToPosition.MakeVisible, false);
        }
    }
}
