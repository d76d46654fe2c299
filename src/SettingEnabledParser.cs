using System;
using System.Collections.Generic;
using System.Linq;
using AutoSplitBuilder.LiveSplit;
using Pidgin;
using Pidgin.Expression;
using static Pidgin.Parser;
using static Pidgin.Parser<char>;

namespace AutoSplitBuilder
{
    /// <summary>
    /// Evaluates a split's Setting expression: setting ids joined by ! (not), &amp; (and), | (or)
    /// and parentheses, with ! binding tighter than &amp;, and &amp; tighter than |.
    /// </summary>
    public class SettingEnabledParser
    {
        public static SettingEnabledParser Instance { get; } = new SettingEnabledParser();

        private Dictionary<string, Setting> settings = new Dictionary<string, Setting>();

        private readonly Parser<char, bool> parser;

        private SettingEnabledParser()
        {
            // An id the autosplitter does not know is false.
            var id = Token(c => !"!&|()".Contains(c)).AtLeastOnceString()
                .Select(x => settings.TryGetValue(x, out var setting) && setting.ResolvedValue);

            var expression = ExpressionParser.Build<char, bool>(
                term => OneOf(id, term.Between(Char('('), Char(')'))),
                new[]
                {
                    Operator.PrefixChainable(Char('!').ThenReturn<Func<bool, bool>>(x => !x)),
                    Operator.InfixL(Char('&').ThenReturn<Func<bool, bool, bool>>((x, y) => x && y)),
                    Operator.InfixL(Char('|').ThenReturn<Func<bool, bool, bool>>((x, y) => x || y)),
                });

            parser = expression.Before(End);
        }

        public void CacheSettings(IEnumerable<Setting> customSettings)
        {
            settings = customSettings.ToDictionary(x => x.Id);
        }

        /// <summary>
        /// Whitespace must already be stripped; the whole string has to parse.
        /// </summary>
        public Result<char, bool> Parse(string input)
        {
            return parser.Parse(input);
        }
    }
}
