/*
 * Names the two app folder kinds, Apps and TestApps.
 */
namespace GardeLor.App.Core.Repo.Storage.Repo {
    public enum AppTypeFolderEnum {
        Apps,
        TestApps
    }
}
