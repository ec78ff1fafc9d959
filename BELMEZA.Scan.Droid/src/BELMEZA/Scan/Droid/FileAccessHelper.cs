using System.IO;
using Xamarin.Essentials;

namespace BELMEZA.Scan.Droid
{
	/// <summary>
	/// Local files live in the app's data folder.
	/// </summary>
	public class FileAccessHelper : IFileAccessHelper
	{
		public string GetLocalFilePath(string filename)
		{
			return Path.Combine(FileSystem.AppDataDirectory, filename);
		}
	}
}
