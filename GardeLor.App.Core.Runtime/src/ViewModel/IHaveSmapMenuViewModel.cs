/*
 * Holds an optional smap token id and builds the smap menu asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public interface IHaveSmapMenuViewModel
    {
        Guid? SmapTokenId { get; set; }
        Task InitializeMenuAsync();
    }
}
