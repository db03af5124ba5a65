/*
 * Provides a static Initialize entry point, and calling it changes no state.
 */
namespace Startup;

internal class Bootstrap
{
	private static bool initialized;

	internal static void Initialize()
	{
	}
}
