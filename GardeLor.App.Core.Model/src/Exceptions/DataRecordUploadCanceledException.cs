/*
 * Exception with no message, data or inner exception, so catch sites can tell it only by its type.
 */
namespace GardeLor.App.Core.Model.Exceptions
{
    using System;

    public class DataRecordUploadCanceledException : Exception
    {
        #region Constructors and Destructors

        public DataRecordUploadCanceledException()
        {
        }

        #endregion
    }
}
