/*
 * German user-facing message constants, grouped in a region named for RFC 7807 problem details.
 */
namespace GardeLor.App.Core.Shared.Exception
{
    public static class ErrorCodes
    {
        #region RFC 7807 Problem Details

        public const string Code20500 = "Das gardeLor-Team kümmert sich darum.";
        public const string Code20100 = "Bitte Internetverbindung prüfen.";

        #endregion RFC 7807 Problem Details
    }
}
