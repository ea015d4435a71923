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
        PPT = 4,
        // Kinds only the Android attachment icons and file display name; the core assigns none of them.
        Image = 5,
        Video = 6,
        Audio = 7,
        Web = 8,
        TextFile = 9
    }
}
