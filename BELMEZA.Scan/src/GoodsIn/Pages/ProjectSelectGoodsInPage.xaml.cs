/*
 * Xamarin.Forms page, compiled from XAML, that can scroll its project list to bring a given
 * project into view.
 */
using BELMEZA.Scan.Picking.Models;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectSelectGoodsInPage : FreshBaseContentPage
    {
        public ProjectSelectGoodsInPage()
        {
            InitializeComponent();
        }

        public void scrollTo(Project project)
        {
            // Scrolls without animation, only as far as needed to show the project.
            LstProjectSelect.ScrollTo(project, ScrollToPosition.MakeVisible, false);
        }

    }
}
