/*
 * Contract for loading a named file from a folder as raw bytes.
 */
namespace Syrovio.Xamarin.Core.Contracts
{
	public interface IFileLoaderService
	{
		byte[] GetFileAsBytes(string fileFolder, string fileName);
	}
}
