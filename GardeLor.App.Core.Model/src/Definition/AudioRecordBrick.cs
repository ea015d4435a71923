/*
 * Requirable brick typed AudioRecord, with a recording length limit in seconds stored as a plain
 * int.
 */
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition
{
    [Service(typeof(AbstractBrick), "AudioRecord")]
    public class AudioRecordBrick : RequireableAbstractBrick
    {
        public override string Type
        {
            get { return "AudioRecord"; }
        }

        public int MaxDurationInSeconds { get; set; }
    }
}
