// Stand-in for Plugin.XamarinFormsSaveOpenPDFPackage (not served here): the file is written into
// the app's cache folder and its path is printed where a PDF viewer would open it.
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Plugin.XamarinFormsSaveOpenPDFPackage
{
    public enum PDFOpenContext { InApp, ChooseApp }

    public interface IXamarinFormsSaveOpenPDFPackage
    {
        Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context = PDFOpenContext.InApp);
    }

    public static class CrossXamarinFormsSaveOpenPDFPackage
    {
        public static IXamarinFormsSaveOpenPDFPackage Current { get; } = new SaveOpenPdfImplementation();
    }

    class SaveOpenPdfImplementation : IXamarinFormsSaveOpenPDFPackage
    {
        public Task SaveAndView(string fileName, string contentType, MemoryStream stream, PDFOpenContext context = PDFOpenContext.InApp)
        {
            var path = Path.Combine(FileSystem.CacheDirectory, Path.GetFileName(fileName));
            File.WriteAllBytes(path, stream.ToArray());
            Xamarin.Forms.Platform.Android.ConsolePerson.Say($"[pdf viewer] {path}");
            return Task.CompletedTask;
        }
    }
}
