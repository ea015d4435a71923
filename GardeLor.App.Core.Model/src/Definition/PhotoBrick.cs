/*
 * Requirable Photo brick whose ImageSize setting maps to a maximum pixel dimension, and whose
 * AllowStoredImages flag defaults to true.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System.ComponentModel;
    using Newtonsoft.Json;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "Photo")]
    public class PhotoBrick : RequireableAbstractBrick
    {
        public ImageSizeEnum ImageSize;

        public override string Type
        {
            get { return "Photo"; }
        }

        /// <summary>
        /// DefaultValue with Populate makes Json.NET set true when the JSON omits the property,
        /// matching the initializer.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool AllowStoredImages { get; set; } = true;

        /// <summary>
        /// Derived from ImageSize on every read, so it is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public int MaxImageDimension
        {
            get
            {
                int maxImageDimension;
                // Compact gives 1280, Medium 1920, Large 2560 and VeryLarge 3840; an undefined
                // enum value falls back to 1920. An unset ImageSize is Compact, the enum's first
                // member, so 1280.
                switch(ImageSize)
                {
                    case(ImageSizeEnum.Compact): maxImageDimension = 1280; break;
                    case(ImageSizeEnum.Medium): maxImageDimension = 1920; break;
                    case(ImageSizeEnum.Large): maxImageDimension = 2560; break;
                    case(ImageSizeEnum.VeryLarge): maxImageDimension = 3840; break;
                    default: maxImageDimension = 1920; break;
                }

                return maxImageDimension;
            }
        }
        
        public enum ImageSizeEnum
        {
            Compact,
            Medium,
            Large,
            VeryLarge
        }
    }
}
