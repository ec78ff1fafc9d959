/*
 * Empty marker type the C# compiler looks up to emit init-only setters.
 */
namespace System.Runtime.CompilerServices
{
    public class IsExternalInit
    {
    }
}
