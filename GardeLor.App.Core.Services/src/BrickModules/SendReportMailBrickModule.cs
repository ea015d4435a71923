using System;
using System.Collections.Generic;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Holds the report mail of a record: recipients, subject and body are each calculated from
    /// the form by the brick's formulas. It shows nothing in the form and stores no data field.
    /// </summary>
    [Service(typeof(IBrickModule), "SendReportMail", ServiceBehaviour.NewInstance)]
    public class SendReportMailBrickModule : AbstractBrickModule<SendReportMailBrick>, ISendReportMailBrickModule
    {
        private readonly IValueWatcher<string> toEmailWatcher;
        private readonly IValueWatcher<string> subjectWatcher;
        private readonly IValueWatcher<string> bodyWatcher;

        public SendReportMailBrickModule(SendReportMailBrick brick, IContainerModule parent, ILogicFactory logicFactory)
            : base(brick, parent)
        {
            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent is null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (logicFactory is null)
            {
                throw new ArgumentNullException(nameof(logicFactory));
            }

            toEmailWatcher = CreateWatcher(logicFactory, brick.ToEmailSource);
            subjectWatcher = CreateWatcher(logicFactory, brick.SubjectSource);
            bodyWatcher = CreateWatcher(logicFactory, brick.BodySource);
        }

        /// <summary>
        /// The calculated text may name several addresses separated by ';'; entries that are no
        /// valid e-mail address are left out, and without a formula the list is empty.
        /// </summary>
        public IReadOnlyList<Email> Recipients => Email.FindEmails(toEmailWatcher?.Value ?? string.Empty);

        public string Subject => subjectWatcher?.Value;

        public string Body => bodyWatcher?.Value;

        /// <summary>
        /// A source without a formula gives no watcher, so its value reads as null.
        /// </summary>
        private IValueWatcher<string> CreateWatcher(ILogicFactory logicFactory, CalculationProperty source)
        {
            if (source?.ValueFormula == null)
            {
                return null;
            }

            return logicFactory.CreateValueWatcher<string>(source.ValueFormula, this);
        }
    }
}
