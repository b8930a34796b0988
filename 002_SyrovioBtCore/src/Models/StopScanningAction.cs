/*
 * Empty message whose type alone asks for scanning to stop.
 */
namespace Syrovio.Bt.Core.Models
{
	public class StopScanningAction
	{ 
	}
}
