/*
 * Requirable MultiSelect brick whose choices are plain strings, the same shape SelectboxBrick uses
 * for single selection.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "MultiSelect")]
    public class MultiSelectboxBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "MultiSelect"; }
        }

        public List<string> SelectItems
        {
            get;
            set;
        }
    }
}
