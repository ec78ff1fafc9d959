/*
 * Declares image resizing and reading of image bytes, from a file path or a byte array, in both
 * synchronous and Task-returning forms.
 */
using System.Threading.Tasks;

namespace BELMEZA.Scan.Interfaces
{
  public interface IMediaService
  {
    Task ResizeImageAsync(string fullPath, float width, float height);
    void ResizeImage(string fullPath, float width, float height);
    Task<byte[]> ResizeImageAsync(byte[] unscaledImage, float width = 0f, float height = 0f);
    byte[] GetImageBytes(string fullPath, float width = 0f, float height = 0f);
    Task<byte[]> GetImageBytesAsync(string fullPath, float width = 0f, float height = 0f);
  }
}
