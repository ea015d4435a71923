namespace GardeLor.App.Core.Model.Parameter
{
    /// <summary>
    /// Marker for what ProtocolParser reads from a link: an AppStartParameter or an InstallParameter.
    /// </summary>
    public interface IBaseParameter
    {
    }
}
