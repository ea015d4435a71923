/*
 * Data field that describes one stored file by id, name, content type, checksum, size and
 * timestamp. AudioRecordingDuration and OriginalFile are excluded from serialization themselves
 * and instead read and write the field's FileFieldMetaData. Their values therefore travel in the
 * metadata under the AudioDuration and OriginalFile keys.
 */
using System;
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Model.Data.MetaData;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "SingleFile", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SingleFileDataField : AbstractDataField<FileFieldMetaData, FieldClientMetaData>
    {
		public SingleFileDataField(string brickId) : base(brickId)
		{}

		public Guid FileId { get; set; }

		protected override string GetTypeString()
		{
			return "SingleFile";
		}

		public string FileName { get; set; }

		public string ContentType { get; set; }

		public string CheckSum { get; set; }

		public int Size { get; set; }

        public Instant Timestamp { get; set; }

        [JsonIgnore]
        public Duration? AudioRecordingDuration
        {
            get => Meta.AudioDuration;
            set => Meta.AudioDuration = value;
        }

        [JsonIgnore]
        public SingleFileDataField OriginalFile
        {
            get => Meta.OriginalFile;
            set => Meta.OriginalFile = value;
        }
    }
}
