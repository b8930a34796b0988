/*
 * Declares an empty class that holds no data and has no behavior.
 */
namespace Syrovio.Bt.Core.ViewModels
{
	public class KnownDevice
	{
	}
}
