/*
 * Empty class with no members, usable as a class-constrained type argument.
 */
namespace Jalririo.ApplicationServer.WebServices
{
    public class NoArgs
    {
    }
}
