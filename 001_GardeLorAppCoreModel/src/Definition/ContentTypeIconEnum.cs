namespace GardeLor.App.Core.Model.Definition
{
    /// <summary>
    /// Icon kinds for attached documents; Unknown = 0 is the default for any unmatched type.
    /// </summary>
    public enum ContentTypeIconEnum
    {
        Unknown = 0,
        PDF = 1,
        XLS = 2,
        DOC = 3,
        PPT = 4
    }
}
