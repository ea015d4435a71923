// Console host: stands in for the Android views' data binding. Reads a view model (or
// any item inside it) by reflection and writes it as text: its name, its public property values,
// its lists with numbered items and its commands (ICommand properties) with whether each can run.
// Also turns typed text into property values and command arguments.
#nullable enable annotations
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using MvvmCross.ViewModels;
using NodaTime;
using NodaTime.Text;

namespace GardeLor.Host
{
    public static class ViewText
    {
        private const int MaxValueLength = 200;
        private const int MaxListItems = 100;

        private static readonly string[] PreferredNames =
            { "Title", "Name", "AppName", "DisplayName", "Label", "Header", "HeaderText", "Text", "Description", "Value", "Type", "Id" };

        public static string TypeName(object? o) => o == null ? "null" : TypeName(o.GetType());

        public static string TypeName(Type type)
        {
            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);
            if (type.IsGenericType)
                name += "<" + string.Join(", ", type.GetGenericArguments().Select(TypeName)) + ">";
            return name;
        }

        /// <summary>The readable public instance properties, in declaration order, without MvvmCross's own (InitializeTask).</summary>
        public static IEnumerable<PropertyInfo> Properties(object o)
        {
            var mvvmCross = typeof(MvxViewModel).Assembly;
            var seen = new HashSet<string>();
            var chain = new List<Type>();
            for (var t = o.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var type in chain)
            {
                if (type.Assembly == mvvmCross) continue;
                foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!p.CanRead || p.GetIndexParameters().Length > 0 || p.GetMethod?.IsPublic != true) continue;
                    if (!seen.Add(p.Name)) continue;
                    yield return p;
                }
            }
        }

        public static PropertyInfo? FindProperty(object o, string name)
        {
            var all = Properties(o).ToList();
            return all.FirstOrDefault(p => p.Name == name)
                   ?? all.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                   ?? all.FirstOrDefault(p => string.Equals(p.Name, name + "Command", StringComparison.OrdinalIgnoreCase));
        }

        public static bool TryGet(PropertyInfo p, object o, out object? value, out string? error)
        {
            try
            {
                value = p.GetValue(o);
                error = null;
                return true;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                value = null;
                error = "<" + e.InnerException.GetType().Name + ": " + e.InnerException.Message + ">";
                return false;
            }
            catch (Exception e)
            {
                value = null;
                error = "<" + e.GetType().Name + ": " + e.Message + ">";
                return false;
            }
        }

        public static bool IsInteraction(Type t)
            => typeof(IMvxInteraction).IsAssignableFrom(t)
               || t.GetInterfaces().Append(t).Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxInteraction<>));

        public static bool IsCommand(Type t) => typeof(ICommand).IsAssignableFrom(t);

        public static bool IsList(object? value) => value is IEnumerable && value is not string;

        public static bool IsSimple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(Guid)
                   || t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Uri)
                   || (t.Namespace == "NodaTime" && t.IsValueType);
        }

        public static List<object?> Items(object list)
        {
            var items = new List<object?>();
            try
            {
                foreach (var item in (IEnumerable)list) items.Add(item);
            }
            catch (Exception)
            {
                // a list that changes while it is read: show what was read
            }
            return items;
        }

        public static string Format(object? value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return Quote(s);
                case bool b: return b ? "true" : "false";
                case IFormattable f when value.GetType().IsPrimitive || value is decimal: return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return Cut(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
        }

        private static string Quote(string s)
            => "\"" + Cut(s.Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n").Replace("\"", "\\\"")) + "\"";

        private static string Cut(string s) => s.Length <= MaxValueLength ? s : s.Substring(0, MaxValueLength) + "…";

        /// <summary>One line for an object: simple values as they are, else the type and its first few telling values.</summary>
        public static string Summary(object? o)
        {
            if (o == null) return "null";
            var type = o.GetType();
            if (IsSimple(type)) return Format(o);
            if (IsCommand(type)) return TypeName(o) + " " + CommandState((ICommand)o);
            var parts = new List<string>();
            var props = Properties(o).Where(p => IsSimple(p.PropertyType)).ToList();
            var ordered = props.Where(p => PreferredNames.Contains(p.Name)).OrderBy(p => Array.IndexOf(PreferredNames, p.Name))
                .Concat(props.Where(p => !PreferredNames.Contains(p.Name) && p.PropertyType == typeof(string)))
                .Concat(props.Where(p => !PreferredNames.Contains(p.Name) && p.PropertyType != typeof(string)));
            foreach (var p in ordered)
            {
                if (parts.Count >= 4) break;
                if (!TryGet(p, o, out var v, out _) || v == null || (v is string s && s.Length == 0)) continue;
                parts.Add(p.Name + "=" + Format(v));
            }
            if (parts.Count == 0)
            {
                var toString = type.GetMethod("ToString", Type.EmptyTypes);
                if (toString != null && toString.DeclaringType != typeof(object) && toString.DeclaringType != typeof(ValueType))
                {
                    try { parts.Add(Cut(o.ToString() ?? string.Empty)); } catch (Exception) { }
                }
            }
            if (IsList(o)) parts.Insert(0, Items(o).Count + " item(s)");
            return TypeName(o) + (parts.Count == 0 ? string.Empty : " {" + string.Join(", ", parts) + "}");
        }

        /// <summary>"[can run]", "[cannot run]" or "[needs an argument]" (a command whose check fails without one).</summary>
        public static string CommandState(ICommand command)
        {
            try
            {
                return command.CanExecute(null) ? "[can run]" : "[cannot run]";
            }
            catch (Exception)
            {
                return "[needs an argument]";
            }
        }

        /// <summary>The T of a typed command (AsyncCommand&lt;T&gt;, MvxCommand&lt;T&gt;, IMvxCommand&lt;T&gt;), or null.</summary>
        public static Type? CommandParameterType(ICommand command)
        {
            for (var t = command.GetType(); t != null && t != typeof(object); t = t.BaseType)
                if (t.IsGenericType && t.GetGenericArguments().Length == 1 && t.Name.Contains("Command"))
                    return t.GetGenericArguments()[0];
            var itf = command.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericArguments().Length == 1 && i.Name.Contains("Command"));
            return itf?.GetGenericArguments()[0];
        }

        /// <summary>Writes the object: heading, values, lists with numbered items, commands.</summary>
        public static string Render(object o, string heading)
        {
            var text = new StringBuilder();
            text.AppendLine("== " + heading + " ==");
            var commands = new List<(string Name, object? Value, string? Error)>();
            var interactions = new List<string>();
            foreach (var p in Properties(o))
            {
                var ok = TryGet(p, o, out var value, out var error);
                if (IsCommand(p.PropertyType) || value is ICommand)
                {
                    commands.Add((p.Name, value, error));
                    continue;
                }
                if (IsInteraction(p.PropertyType))
                {
                    interactions.Add(p.Name);
                    continue;
                }
                if (!ok)
                {
                    text.AppendLine("  " + p.Name + ": " + error);
                    continue;
                }
                if (value == null || IsSimple(value.GetType()))
                {
                    text.AppendLine("  " + p.Name + ": " + Format(value));
                    continue;
                }
                if (IsList(value))
                {
                    var items = Items(value);
                    text.AppendLine("  " + p.Name + ": " + items.Count + " item(s)" + (items.Count == 0 ? string.Empty : " [step " + p.Name + " <n>]"));
                    for (var i = 0; i < items.Count && i < MaxListItems; i++)
                        text.AppendLine("    #" + (i + 1) + " " + Summary(items[i]));
                    if (items.Count > MaxListItems) text.AppendLine("    … " + (items.Count - MaxListItems) + " more");
                    continue;
                }
                text.AppendLine("  " + p.Name + ": " + Summary(value) + " [step " + p.Name + "]");
            }
            if (commands.Count > 0)
            {
                text.AppendLine("  Commands:");
                foreach (var (name, value, error) in commands)
                {
                    if (value is ICommand command)
                    {
                        var title = CommandTitle(command);
                        var parameter = CommandParameterType(command);
                        text.AppendLine("    " + name + (title == null ? string.Empty : " " + Quote(title)) + " " + CommandState(command)
                                        + (parameter == null ? string.Empty : " (argument: " + TypeName(parameter) + ")"));
                    }
                    else
                    {
                        text.AppendLine("    " + name + " " + (error ?? "null"));
                    }
                }
            }
            if (interactions.Count > 0) text.AppendLine("  Interactions: " + string.Join(", ", interactions));
            return text.ToString().TrimEnd();
        }

        private static string? CommandTitle(ICommand command)
        {
            var p = command.GetType().GetProperty("Title", BindingFlags.Public | BindingFlags.Instance);
            if (p == null || p.PropertyType != typeof(string)) return null;
            return TryGet(p, command, out var v, out _) ? v as string : null;
        }

        /// <summary>Typed text as a value of the type (strings may be quoted; "null" is null for reference and nullable types).</summary>
        public static object? Parse(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            var canBeNull = !type.IsValueType || underlying != null;
            if (canBeNull && text == "null") return null;
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                text = text.Substring(1, text.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"");
            var t = underlying ?? type;
            if (underlying != null && text.Length == 0) return null;
            if (t == typeof(string) || t == typeof(object)) return text;
            if (t.IsEnum) return Enum.Parse(t, text, true);
            if (t == typeof(bool))
            {
                switch (text.ToLowerInvariant())
                {
                    case "true": case "yes": case "y": case "1": case "on": return true;
                    case "false": case "no": case "n": case "0": case "off": return false;
                }
                throw new FormatException("not a yes/no value: " + text);
            }
            if (t == typeof(Guid)) return Guid.Parse(text);
            if (t == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (t == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (t == typeof(LocalDate)) return LocalDatePattern.Iso.Parse(text).Value;
            if (t == typeof(LocalTime)) return LocalTimePattern.ExtendedIso.Parse(text).Value;
            if (t == typeof(LocalDateTime)) return LocalDateTimePattern.ExtendedIso.Parse(text).Value;
            if (t == typeof(Instant)) return InstantPattern.ExtendedIso.Parse(text).Value;
            if (t == typeof(Duration)) return DurationPattern.Roundtrip.Parse(text).Value;
            if (t == typeof(Period)) return PeriodPattern.Roundtrip.Parse(text).Value;
            if (typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            var converter = TypeDescriptor.GetConverter(t);
            if (converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(text);
            throw new FormatException("cannot type a " + TypeName(t) + " (use #n or List#n for a list item)");
        }
    }
}
