/*
 * Contract that turns a bare file name into a local file path.
 */
namespace BELMEZA.Scan
{
    public interface IFileAccessHelper
    {
        string GetLocalFilePath(string filename);
    }
}
