/*
 * Holds one immutable detail row, where only the title is required and the description and its
 * fallback text may both be null.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.Smap
{
    public class ListItem
    {
        public ListItem(
            string title, 
            string description, 
            string defaultDescription = null)
        {
            if (title is null)
            {
                throw new System.ArgumentNullException(nameof(title));
            }
            
            Title = title;
            Description = description;
            DefaultDescription = defaultDescription;
        }

        public string Title { get; }

        public string Description { get; }

        public string DefaultDescription { get; }
    }
}
