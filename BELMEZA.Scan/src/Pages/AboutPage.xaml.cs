/*
 * FreshMvvm page code-behind whose content comes only from its compiled XAML.
 */
namespace BELMEZA.Scan.Pages
{
	using FreshMvvm;
	
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : FreshBaseContentPage
	{
		public AboutPage()
		{
			// Creates the controls declared in the XAML.
			InitializeComponent();
		}
	}
}
