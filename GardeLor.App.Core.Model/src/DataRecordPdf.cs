/*
 * Pairs a file name with a PDF content stream and owns that stream, so disposing the record also
 * disposes the stream. Both values are required and null throws.
 */
using System;
using System.IO;

namespace GardeLor.App.Core.Model
{
    public class DataRecordPdf : IDisposable
    {
        public DataRecordPdf(string fileName, Stream stream)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            FileName = fileName;
            Stream = stream;
        }

        public Stream Stream { get; }
        public string FileName { get; }

        #region Dispose

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Subclasses override this to release their own resources. The stream is disposed only
        /// when disposing is true, that is, through Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                this.Stream.Dispose();
            }
        }

        #endregion
    }
}
