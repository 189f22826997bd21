// Stands in for MvvmCross 6.4: MvvmCross.Binding.Binders.MvxBindingDescriptionParser (namespace MvvmCross.Binding.Binders),
// the text binding syntax: "Target Source, Converter=Name, ConverterParameter=Value, FallbackValue=Value, Mode=TwoWay; Target2 Name(Source)".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MvvmCross.Binding.Bindings;
using MvvmCross.Converters;
using MvvmCross.Exceptions;

namespace MvvmCross.Binding.Binders
{
    public class MvxBindingDescriptionParser
    {
        private readonly IMvxValueConverterLookup _converters;

        public MvxBindingDescriptionParser(IMvxValueConverterLookup converters)
        {
            _converters = converters;
        }

        public IEnumerable<MvxBindingDescription> Parse(string text)
        {
            var result = new List<MvxBindingDescription>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return result;
            }
            foreach (var part in SplitOutside(text, ';'))
            {
                if (!string.IsNullOrWhiteSpace(part))
                {
                    result.Add(ParseOne(part.Trim()));
                }
            }
            return result;
        }

        private MvxBindingDescription ParseOne(string text)
        {
            var pieces = SplitOutside(text, ',');
            var head = pieces[0].Trim();
            var space = head.IndexOfAny(new[] { ' ', '\t' });
            var description = new MvxBindingDescription { Mode = MvxBindingMode.Default };
            description.TargetName = space < 0 ? head : head.Substring(0, space);
            var source = space < 0 ? string.Empty : head.Substring(space + 1).Trim();

            // Name(Path) or Name(Path, Parameter): a converter written as a function.
            var open = source.IndexOf('(');
            if (open > 0 && source.EndsWith(")", StringComparison.Ordinal))
            {
                var converterName = source.Substring(0, open).Trim();
                var arguments = SplitOutside(source.Substring(open + 1, source.Length - open - 2), ',');
                description.Converter = FindConverter(converterName);
                source = arguments.Count > 0 ? arguments[0].Trim() : string.Empty;
                if (arguments.Count > 1)
                {
                    description.ConverterParameter = ParseValue(arguments[1].Trim());
                }
            }
            description.SourcePath = source == "." ? string.Empty : source;

            for (var i = 1; i < pieces.Count; i++)
            {
                var setting = pieces[i];
                var equals = setting.IndexOf('=');
                if (equals < 0)
                {
                    continue;
                }
                var key = setting.Substring(0, equals).Trim();
                var value = setting.Substring(equals + 1).Trim();
                switch (key)
                {
                    case "Converter":
                        description.Converter = FindConverter(value);
                        break;
                    case "ConverterParameter":
                        description.ConverterParameter = ParseValue(value);
                        break;
                    case "FallbackValue":
                        description.FallbackValue = ParseValue(value);
                        description.HasFallbackValue = true;
                        break;
                    case "Mode":
                        description.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true);
                        break;
                    case "Path":
                    case "Source":
                        description.SourcePath = value;
                        break;
                }
            }
            return description;
        }

        /// <summary>
        /// An unregistered converter name throws here. MvvmCross's parser logs the missing
        /// converter and goes on without one.
        /// </summary>
        private IMvxValueConverter FindConverter(string name)
        {
            var converter = _converters?.Find(name);
            if (converter == null)
            {
                throw new MvxException("Value converter {0} is not registered", name);
            }
            return converter;
        }

        private static object ParseValue(string value)
        {
            if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0])
            {
                return value.Substring(1, value.Length - 2);
            }
            if (value == "null")
            {
                return null;
            }
            if (bool.TryParse(value, out var flag))
            {
                return flag;
            }
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
            }
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
            {
                return real;
            }
            return value;
        }

        /// <summary>
        /// Splits on the separator where it is outside quotes and brackets.
        /// </summary>
        private static List<string> SplitOutside(string text, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            var depth = 0;
            char quote = '\0';
            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '(' || c == '[')
                {
                    depth++;
                }
                else if (c == ')' || c == ']')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            parts.Add(current.ToString());
            return parts;
        }
    }
}
