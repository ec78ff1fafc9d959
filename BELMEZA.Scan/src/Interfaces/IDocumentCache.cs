/*
 * Declares caching of documents and images for sIdOt items: listing and showing documents, PDF
 * download, logo loading, saving images under a cache path, and cleanup of documents, images and
 * single files.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using BELMEZA.Scan.Common;

namespace BELMEZA.Scan.Interfaces
{
  public interface IDocumentCache
  {
    Task ShowDocumentList(sIdOt item, string itemName, string itemTypeName = null);
    Task downloadAndShowPdf(sIdOt item, string urlExpanded);
    Task RemoveDocuments(sIdOt item);
    Task CleanupDocuments(System.Func<int, bool> deleteCache, objectT ot);
    Task LoadLogosAsync(List<cItemLogoHash> itemLogoHashes);
    ImageSource ItemImage(sIdOt item, bool placeholder);
    /// <summary>
    /// The two SaveImageToCache overloads take either a picked FileResult or raw bytes, and both
    /// return a string.
    /// </summary>
    Task<string> SaveImageToCache(sIdOt item, FileResult photo, string cachePath);
    Task<string> SaveImageToCache(sIdOt item, byte[] bytes, string cachePath);
    void CleanupImages(string cachePath);
    void CleanupImages(sIdOt item, string cachePath);
    bool TryDeleteFile(string fullPath);
  }
}
