namespace GardeLor.App.Core.Model.Definition
{
    using System.Collections.Generic;
    using Shared.IoC;

    /// <summary>
    /// Registration name and Type must match for deserialisation.
    /// </summary>
    [Service(typeof(AbstractBrick), "Attachment")]
    public class AttachmentBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "Attachment"; }
        }

        /// <summary>
        ///     the allowed file types as mime types (e.g.: "application/pdf" or "image/*")
        /// </summary>
        public List<string> AllowedMimeTypes
        {
            get;
            set;
        }
    }
}
