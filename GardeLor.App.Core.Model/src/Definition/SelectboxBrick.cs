/*
 * Requirable Select brick for choosing one of SelectItems; the list stays null when the JSON omits
 * it, since nothing initializes it.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Select")]
    public class SelectboxBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "Select"; }
        }

        public List<string> SelectItems
        {
            get;
            set;
        }
    }
}
