using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class ResourceNotFoundException : BaseJalrefenException
    {
        public const int ResourceNotFoundErrorCode = 10308;

        public ResourceNotFoundException(string message)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
        }
    }
}
