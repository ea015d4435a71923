/*
 * Error states of the smap service; only ConnectionError is defined.
 */
namespace GardeLor.App.Core.Runtime.Services
{
    public enum SmapServiceErrorStateEnum
    {
        ConnectionError
    }
}
