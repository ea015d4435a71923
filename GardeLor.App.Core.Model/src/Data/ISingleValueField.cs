/*
 * Exposes one value of type T that can be read and written.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Data
{
    public interface ISingleValueField<T>
    {
        T Value { get; set; }
    }
}
