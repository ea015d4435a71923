using System;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    /// <summary>
    /// A detail page's module is not in the open form; logged as a warning, not as an error.
    /// </summary>
    public class ItemNotFoundWarning : Exception
    {
        public ItemNotFoundWarning(string message) : base(message)
        {
        }
    }
}
