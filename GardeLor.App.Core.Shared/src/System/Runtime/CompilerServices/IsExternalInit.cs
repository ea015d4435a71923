/*
 * A marker type that lets init-only setters and records build on targets lacking it.
 */
namespace System.Runtime.CompilerServices
{
    public class IsExternalInit
    {
    }
}
