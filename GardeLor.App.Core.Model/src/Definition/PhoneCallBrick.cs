/*
 * Non-requirable PhoneCall brick carrying a phone number as a plain string with no format check
 * here.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "PhoneCall")]
    public class PhoneCallBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "PhoneCall"; }
        }

        public string PhoneNumber { get; set; }
    }
}
