/*
 * Non-requirable SendReportMail brick whose recipient, subject and body each come from a
 * CalculationProperty rather than fixed text. Any of the three stays null when the JSON omits it.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Logic;
    using Shared.IoC;

    [Service(typeof(AbstractBrick), "SendReportMail")]
    public class SendReportMailBrick : AbstractBrick
    {
        public override string Type
        {
            get { return "SendReportMail"; }
        }

        public CalculationProperty ToEmailSource
        {
            get;
            set;
        }

        public CalculationProperty SubjectSource
        {
            get;
            set;
        }

        public CalculationProperty BodySource
        {
            get;
            set;
        }
    }
}
