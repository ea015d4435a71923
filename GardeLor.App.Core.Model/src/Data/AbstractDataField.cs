/*
 * Base for typed data fields tied to a brick id. Each subclass supplies its type string through
 * GetTypeString and picks its own server and client metadata types. Both metadata getters create a
 * default instance on first read, so they never return null, even after being set to null.
 */
using System;
using GardeLor.App.Core.Model.Data.MetaData;

namespace GardeLor.App.Core.Model.Data
{
    public abstract class AbstractDataField<TServerMeta, TClientMeta> : IDataField
        where TServerMeta : FieldMetaData, new()
        where TClientMeta : FieldClientMetaData, new()
    {
        public string BrickId { get; }
        public string Type => this.GetTypeString();

        protected AbstractDataField(string brickId)
        {
            this.BrickId = brickId;
        }

        FieldMetaData IDataField.Meta => this.Meta;
        private TServerMeta meta;
        public TServerMeta Meta
        {
            get => this.meta ?? (this.meta = new TServerMeta());
            set => this.meta = value;
        }
        FieldClientMetaData IDataField.ClientMeta => this.ClientMeta;
        private TClientMeta clientMeta;
        public TClientMeta ClientMeta
        {
            get => this.clientMeta ?? (this.clientMeta = new TClientMeta());
            set => this.clientMeta = value;
        }

        protected abstract string GetTypeString();
    }
}
