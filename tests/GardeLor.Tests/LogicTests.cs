/*
 * Checks the form logic that ILogicFactory builds: a brick's active rule, value watchers for
 * number, date and string calculations, and condition watchers for comparisons and and/or/not.
 * Formulas are deserialized from JSON with Newtonsoft, whose converters need IocContainer.Current
 * set to this test's container, so every read goes through Read. Values enter through
 * TestModule.Set, which stores the value and raises Changed. TestBrickWatcher forwards that as
 * ValueChanged for its own BrickId, and the watchers built on top of it recompute. The xUnit
 * collection keeps test classes that share the static IocContainer.Current from running in
 * parallel.
 */
using System;
using System.Collections.Generic;
using Autofac;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.IoC;
using Newtonsoft.Json;
using NodaTime;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// The 001 form logic: visibility rules and calculations that LogicFactory builds from a smap's
    /// JSON, in a container built from the [Service] attributes as the app builds it.
    /// The brick values come from "testbrick" references (the role 007's "brick" references play).
    /// </summary>
    [Collection("IocContainer.Current")]
    public class LogicTests
    {
        /// <summary>
        /// The scan includes the test assembly, where the testbrick reference type and its watcher
        /// are declared.
        /// </summary>
        private readonly IocContainer ioc = new IocContainer(ServiceScope.Runtime,
            new[] { typeof(IocContainer).Assembly, typeof(LogicFactory).Assembly, typeof(LogicTests).Assembly });
        private readonly ILogicFactory factory;
        /// <summary>
        /// xUnit creates a new class instance per test, so each test starts with an empty
        /// TestModule.
        /// </summary>
        private readonly TestModule module = new TestModule();

        public LogicTests()
        {
            factory = ioc.Container.Resolve<ILogicFactory>();
        }

        // The JSON converters of bricks and values resolve through IocContainer.Current.
        private T Read<T>(string json)
        {
            // Set before every read because Current is static and another class in the collection
            // may have set its own container.
            IocContainer.Current = ioc;
            return JsonConvert.DeserializeObject<T>(json);
        }

        private ValueTypeBase Formula(string json) => Read<ValueTypeBase>(json);

        [Fact]
        public void VisibilityRuleFollowsTheBrickItWatches()
        {
            // The condition is count > 100 on a testbrick value, so the rule follows count.
            module.Brick = Read<AbstractBrick>(
                "{\"Type\":\"Input\",\"BrickId\":\"bulk-note\",\"Label\":\"Large harvest: buyer\",\"IsActive\":{\"TrueAction\":0,\"FalseAction\":1," +
                "\"Condition\":{\"compareType\":\"number\",\"Op\":\"Gt\",\"Left\":{\"type\":\"testbrick\",\"BrickId\":\"count\"},\"Right\":{\"type\":\"number\",\"Value\":100}}}}");
            var rule = factory.CreateRule(module);
            var changes = 0;
            rule.IsActiveChanged += () => changes++;

            // With count unset the rule is inactive. 150 makes it active and 99 makes it inactive
            // again.
            Assert.False(rule.IsActive);
            module.Set("count", 150.0);
            Assert.True(rule.IsActive);
            module.Set("count", 99.0);
            Assert.False(rule.IsActive);
            // Two changes means the event fires once per flip of IsActive.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void CalculationsFollowTheBricksTheyWatch()
        {
            // 4.0 × 2.5 gives the 10.0 checked below.
            var product = factory.CreateValueWatcher<double?>(Formula(
                "{\"type\":\"numbercalc\",\"Op\":\"Mul\",\"V\":[{\"type\":\"testbrick\",\"BrickId\":\"count\"},{\"type\":\"testbrick\",\"BrickId\":\"price\"}]}"), module);
            // From 2024-04-01 to 2024-06-15 is 30 + 31 + 14 = 75 days, which TotalDays turns into
            // a number.
            var days = factory.CreateValueWatcher<double?>(Formula(
                "{\"type\":\"period2number\",\"Op\":\"TotalDays\",\"V\":{\"type\":\"datecalc\",\"Op\":\"Sub_Date\",\"V\":[{\"type\":\"testbrick\",\"BrickId\":\"harvested\"},{\"type\":\"testbrick\",\"BrickId\":\"planted\"}]}}"), module);
            // The summary has no listener, so its value is read only at the end.
            var summary = factory.CreateValueWatcher<string>(Formula(
                "{\"type\":\"stringcalc\",\"Op\":\"Concat\",\"V\":[{\"type\":\"string\",\"Value\":\"Plot \"},{\"type\":\"testbrick\",\"BrickId\":\"plot\"}]}"), module);
            var changed = new List<string>();
            product.ValueChanged += () => changed.Add("product");
            days.ValueChanged += () => changed.Add("days");

            // Before either date is set, the date difference gives null rather than a number.
            Assert.Null(days.Value);
            module.Set("count", 4.0);
            module.Set("price", 2.5);
            module.Set("planted", new AnyDateTime(new LocalDate(2024, 4, 1)));
            module.Set("harvested", new AnyDateTime(new LocalDate(2024, 6, 15)));
            module.Set("plot", "B7");

            Assert.Equal(10.0, product.Value);
            Assert.Equal(75.0, days.Value);
            Assert.Equal("Plot B7", summary.Value);
            Assert.Contains("product", changed);
            Assert.Contains("days", changed);
        }

        /// <summary>
        /// The Eq row ("Poor" vs "poor", true) shows that string equality ignores case. The
        /// StartsWith row (false) shows that StartsWith does not. Conditions nest, as in the
        /// and-row with a comparison inside.
        /// </summary>
        [Theory]
        [InlineData("{\"compareType\":\"number\",\"Op\":\"Ge\",\"Left\":{\"type\":\"number\",\"Value\":3},\"Right\":{\"type\":\"number\",\"Value\":3}}", true)]
        [InlineData("{\"compareType\":\"number\",\"Op\":\"Lt\",\"Left\":{\"type\":\"number\",\"Value\":3},\"Right\":{\"type\":\"number\",\"Value\":2.5}}", false)]
        [InlineData("{\"compareType\":\"string\",\"Op\":\"Eq\",\"Left\":{\"type\":\"string\",\"Value\":\"Poor\"},\"Right\":{\"type\":\"string\",\"Value\":\"poor\"}}", true)]
        [InlineData("{\"compareType\":\"string\",\"Op\":\"StartsWith\",\"Left\":{\"type\":\"string\",\"Value\":\"Poor\"},\"Right\":{\"type\":\"string\",\"Value\":\"po\"}}", false)]
        [InlineData("{\"compareType\":\"bool\",\"Op\":\"Ne\",\"Left\":{\"type\":\"bool\",\"Value\":true},\"Right\":{\"type\":\"bool\",\"Value\":false}}", true)]
        [InlineData("{\"op\":\"and\",\"V\":[{\"type\":\"bool\",\"Value\":true},{\"type\":\"bool\",\"Value\":false}]}", false)]
        [InlineData("{\"op\":\"and\",\"V\":[{\"type\":\"bool\",\"Value\":true},{\"compareType\":\"number\",\"Op\":\"Eq\",\"Left\":{\"type\":\"number\",\"Value\":1},\"Right\":{\"type\":\"number\",\"Value\":1}}]}", true)]
        [InlineData("{\"op\":\"or\",\"V\":[{\"type\":\"bool\",\"Value\":false},{\"type\":\"bool\",\"Value\":true}]}", true)]
        [InlineData("{\"op\":\"or\",\"V\":[{\"type\":\"bool\",\"Value\":false},{\"type\":\"bool\",\"Value\":false}]}", false)]
        [InlineData("{\"op\":\"not\",\"V\":{\"op\":\"or\",\"V\":[{\"type\":\"bool\",\"Value\":false}]}}", true)]
        public void ConditionsCompareAndCombine(string condition, bool? expected)
        {
            // bool? lets a row expect null, the result for unset inputs.
            Assert.Equal(expected, factory.CreateConditionWatcher(Formula(condition), module).Value);
        }

        [Fact]
        public void DateComparisonAndUnsetInputs()
        {
            var before = factory.CreateConditionWatcher(Formula(
                "{\"compareType\":\"date\",\"Op\":\"Lt\",\"Left\":{\"type\":\"testbrick\",\"BrickId\":\"planted\"},\"Right\":{\"type\":\"testbrick\",\"BrickId\":\"harvested\"}}"), module);
            var both = factory.CreateConditionWatcher(Formula(
                "{\"op\":\"and\",\"V\":[{\"type\":\"testbrick\",\"BrickId\":\"a\"},{\"type\":\"testbrick\",\"BrickId\":\"b\"}]}"), module);
            var either = factory.CreateConditionWatcher(Formula(
                "{\"op\":\"or\",\"V\":[{\"type\":\"testbrick\",\"BrickId\":\"a\"},{\"type\":\"testbrick\",\"BrickId\":\"b\"}]}"), module);
            var not = factory.CreateConditionWatcher(Formula("{\"op\":\"not\",\"V\":{\"type\":\"testbrick\",\"BrickId\":\"a\"}}"), module);

            // While a and b are both unset, and, or and not all give null.
            Assert.Null(both.Value);
            Assert.Null(either.Value);
            Assert.Null(not.Value);
            // Plain LocalDate values are set here; the calculations test wraps its dates in
            // AnyDateTime.
            module.Set("planted", new LocalDate(2024, 4, 1));
            module.Set("harvested", new LocalDate(2024, 6, 15));
            module.Set("a", true);
            Assert.True(before.Value);
            // With a true and b still unset, both and and or give true, so one unset operand does
            // not force null.
            Assert.True(both.Value);
            Assert.True(either.Value);
            Assert.False(not.Value);
            module.Set("b", false);
            Assert.False(both.Value);
            Assert.True(either.Value);
            // Moving harvested before planted makes Lt false.
            module.Set("harvested", new LocalDate(2024, 3, 1));
            Assert.False(before.Value);
        }

        /// <summary>
        /// Sub 10−4=6, Div 10/4=2.5, Avg (2+4+9)/3=5. Round sends 2.5 to 3, RoundDown sends 2.7 to
        /// 2, and MRound takes 27 to the nearest multiple of 10, which is 30.
        /// </summary>
        [Theory]
        [InlineData("Sum", new[] { 1.5, 2.5, 3.0 }, 7.0)]
        [InlineData("Sub", new[] { 10.0, 4.0 }, 6.0)]
        [InlineData("Div", new[] { 10.0, 4.0 }, 2.5)]
        [InlineData("Avg", new[] { 2.0, 4.0, 9.0 }, 5.0)]
        [InlineData("Max", new[] { 2.0, 9.0, 4.0 }, 9.0)]
        [InlineData("Round", new[] { 2.5 }, 3.0)]
        [InlineData("RoundDown", new[] { 2.7 }, 2.0)]
        [InlineData("MRound", new[] { 27.0, 10.0 }, 30.0)]
        public void NumberCalculations(string op, double[] values, double expected)
        {
            // InvariantCulture writes 2.5 with a dot, as JSON needs, whatever the machine's
            // culture.
            var v = string.Join(",", Array.ConvertAll(values, x => "{\"type\":\"number\",\"Value\":" + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}"));
            Assert.Equal(expected, factory.CreateValueWatcher<double?>(Formula("{\"type\":\"numbercalc\",\"Op\":\"" + op + "\",\"V\":[" + v + "]}"), module).Value);
        }

        /// <summary>
        /// From 2024-05-01 08:00 to 2024-05-03 14:00 is 2 days 6 hours. TotalHours gives 2×24+6 =
        /// 54, while Days and Hours give the components 2 and 6.
        /// </summary>
        [Theory]
        [InlineData("TotalHours", 2, 6, 54.0)]
        [InlineData("Days", 2, 6, 2.0)]
        [InlineData("Hours", 2, 6, 6.0)]
        public void DateCalculationsGiveNumbers(string op, int days, int hours, double expected)
        {
            module.Set("from", new AnyDateTime(new LocalDateTime(2024, 5, 1, 8, 0)));
            module.Set("to", new AnyDateTime(new LocalDateTime(2024, 5, 1 + days, 8 + hours, 0)));
            var watcher = factory.CreateValueWatcher<double?>(Formula(
                "{\"type\":\"period2number\",\"Op\":\"" + op + "\",\"V\":{\"type\":\"localdatetimecalc\",\"Op\":\"Sub_Date\",\"V\":[{\"type\":\"testbrick\",\"BrickId\":\"to\"},{\"type\":\"testbrick\",\"BrickId\":\"from\"}]}}"), module);
            Assert.Equal(expected, watcher.Value);
        }
    }

    /// <summary>A reference to a value the test sets (in the app: a brick of the form).</summary>
    [ValueTypeBase.Implementation("testbrick", typeof(TestBrickWatcher<>))]
    public class TestBrickReference : App.Core.Model.Definition.Logic.Values.ValueType
    {
        /// <summary>
        /// Key into TestModule.Values.
        /// </summary>
        public string BrickId { get; set; }

        /// <summary>
        /// Matches the "type" value in the JSON and the name in the Implementation attribute.
        /// </summary>
        public override string Type => "testbrick";
    }

    public class TestBrickWatcher<T> : IValueWatcher<T>
    {
        private TestModule module;
        private string brickId;

        /// <summary>
        /// An unset id gives default(T), which is null for double? and string. The unboxing cast
        /// needs the exact stored type, which is why the tests set 4.0 and not 4.
        /// </summary>
        public T Value => module.Values.TryGetValue(brickId, out var v) ? (T)v : default;

        public event Action ValueChanged;

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            // The cast means this watcher works only against a TestModule.
            module = (TestModule)targetModule;
            brickId = ((TestBrickReference)valueType).BrickId;
            // Fires only for changes to its own brick id.
            module.Changed += id => { if (id == brickId) ValueChanged?.Invoke(); };
        }
    }

    public class TestModule : IBrickModule
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public event Action<string> Changed;

        /// <summary>
        /// Overwrites any earlier value and raises Changed every time, even when the value is the
        /// same.
        /// </summary>
        public void Set(string brickId, object value)
        {
            Values[brickId] = value;
            Changed?.Invoke(brickId);
        }

        /// <summary>
        /// CreateRule reads the brick from the module, so a test sets Brick before calling it.
        /// </summary>
        public AbstractBrick Brick { get; set; }
        /// <summary>
        /// The remaining members are fixed values, and IsActiveChanged is never raised.
        /// </summary>
        public IModule Parent => null;
        public IModuleDescriptor ModuleDescriptor => null;
        public Guid DataRecordId => Guid.Empty;
        public bool IsActive => true;
        public bool IsVisible => true;
        public bool IsWithinVisibleGroup { get; set; }
        public BrickIsActiveRule IsActiveRule { get; set; }
        public event EventHandler IsActiveChanged;
    }
}
