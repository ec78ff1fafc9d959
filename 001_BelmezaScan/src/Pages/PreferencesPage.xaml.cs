using FreshMvvm;

namespace BELMEZA.Scan.Pages
{
    public partial class PreferencesPage : FreshBaseContentPage
    {
        public PreferencesPage()
        {
            // Loads the markup layout; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
