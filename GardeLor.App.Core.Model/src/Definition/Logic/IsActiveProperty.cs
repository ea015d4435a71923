/*
 * Specializes the logic property so that the action chosen for a true or false condition is either
 * Active or Inactive.
 */
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using System;
using System.Linq.Expressions;

namespace GardeLor.App.Core.Model.Definition.Logic
{
    public class IsActiveProperty : LogicProperty<IsActiveProperty.Enum>
    {
        public enum Enum
        {
            Active,
            Inactive
        }
    }
}
