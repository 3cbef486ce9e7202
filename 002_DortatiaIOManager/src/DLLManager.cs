/*
 * Declares DLLManager, an internal class that has no members at all.
 */
namespace Dortatia.IOManager
{
    internal class DLLManager
    {
    }
}
