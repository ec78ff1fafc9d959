/*
 * Xamarin.Forms page built from compiled XAML on FreshMvvm's base content page, with no logic
 * beyond loading its layout.
 */
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using BELMEZA.Scan.PageModels;
using BELMEZA.Scan.Services;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QualityControlPage : FreshBaseContentPage
    {
        public QualityControlPage()
        {
            // Creates the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
