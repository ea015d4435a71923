/*
 * Builds the server-side change request from a local data record, carrying its title, fields,
 * metadata, client dates and revision.
 */
using System;
using System.Collections.Generic;
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.Converter;

namespace GardeLor.App.Core.Model.Data.DataRecord
{
    public class ServerDataRecord : IDataRecordChangeRequest
    {
        public Instant ClientCreatedDate { get; set; }

        public List<IDataField> Data { get; set; }

        public RecordMetaData Meta { get; set; }

        public Instant ClientModifiedDate { get; set; }

        public string Title { get; set; }

        public int Revision { get; set; }

        /// <exception cref="ArgumentNullException"></exception>
        public static ServerDataRecord Create(DataRecord record)
        {
            if (record == null)
                throw new ArgumentNullException(nameof(record));
            return new ServerDataRecord
            {
                Title = record.Title,
                Data = record.Data,
                ClientCreatedDate = record.CreatedDate,
                ClientModifiedDate = record.ModifiedDate,
                Meta = record.Meta,
                Revision = record.LocalRevision
            };
        }
    }
}
