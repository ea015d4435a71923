/*
 * Turns brick JSON into concrete AbstractBrick instances by looking up the JSON type value as a
 * named service in the IoC container. Create does that lookup and turns lookup failures into
 * BrickNotSupportedException. ReadJson runs the base read. For unsupported types, or for bricks
 * that report themselves incomplete, it returns an informational StaticTextBrick in place of the
 * real brick instead of throwing.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using System;
    using System.Resources;
    using Autofac;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Shared.Converter;
    using Shared.IoC;
    using Shared.Localization;

    internal class AbstractBrickConverter : JsonCreationConverter<AbstractBrick>
    {
        protected override AbstractBrick Create(JObject jObject)
        {
            try
            {
                // The type string, e.g. "Photo", matches the name each brick class gives in its
                // Service attribute and returns from Type.
                var typeStr = jObject.GetValueIgnoreCase<string>("type");

                // An unknown name throws ComponentNotRegisteredException, which is handled below.
                var abstractBrick = IocContainer.Current.Container.ResolveNamed<AbstractBrick>(typeStr);

                return abstractBrick;
            }
            catch(MissingManifestResourceException ex)
            {
                // Both failure kinds become BrickNotSupportedException, carrying the brickId and
                // type read from the same JSON object.
                throw BrickNotSupportedException.Create(jObject, ex);
            }
            catch(Autofac.Core.Registration.ComponentNotRegisteredException ex)
            {
                throw BrickNotSupportedException.Create(jObject, ex);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if(reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if(objectType == null)
            {
                throw new ArgumentNullException(nameof(objectType));
            }

            if(serializer == null)
            {
                throw new ArgumentNullException(nameof(serializer));
            }

            try
            {
                var brickResult = base.ReadJson(reader, objectType, existingValue, serializer) as AbstractBrick;

                // use static text brick for "empty" bricks to make sure form displays still okay
                var canBeIncomplete = brickResult as ICanBeIncomplete;

                // Example: a DataRecordSelect brick with id "b7" but no asset or no columns is
                // incomplete, so it becomes an Information StaticTextBrick that keeps id b7 and
                // gets a label formatted from Brick_NotConfigured with b7.
                if(canBeIncomplete != null && canBeIncomplete.IsIncomplete)
                {
                    return new StaticTextBrick
                    {
                        BrickId     = brickResult.BrickId,
                        TextLayout  = TextLayoutEnum.Information,
                        Label       = string.Format(AppResources.Brick_NotConfigured, brickResult.BrickId)
                    };
                }

                return brickResult;
            }
            catch(BrickNotSupportedException exception)
            {
                // An unsupported type, e.g. "Video" on brick "b3", yields a StaticTextBrick with
                // BrickId b3 and a label formatted from Brick_NotSupportedYet with Video; any
                // other exception still propagates.
                return new StaticTextBrick
                {
                    BrickId = exception.BrickId,
                    TextLayout = TextLayoutEnum.Information,
                    Label = string.Format(AppResources.Brick_NotSupportedYet, exception.BrickType)
                };
            }
        }
    }
}
