/*
 * A section brick, registered as "Section", that holds a list of child bricks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition
{
    [Service(typeof(AbstractBrick), "Section")]
    public class Section : AbstractBrick
    {
        public override string Type => "Section";
        private List<AbstractBrick> _bricks = new List<AbstractBrick>();
        public List<AbstractBrick> Bricks {
            get => _bricks;
            set
            {
                // Bricks starts as an empty list and rejects null, so readers never get null.
                if (value == null) throw new ArgumentNullException(nameof(value));
                _bricks = value;
            }
        }
    }
}
