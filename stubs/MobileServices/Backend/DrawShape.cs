// Stand-in for the app's mobile backend (a server we can't have): reads a draw's numbers, e.g.
// "01-02-05-41-44, Mega Ball: 25", into its ball kinds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MobileServices.Backend
{
    /// <summary>The balls of a draw by kind: "" for the main numbers, else the extra ball's name.</summary>
    internal sealed class DrawShape
    {
        /// <summary>The kinds in the order they appear, each with its numbers.</summary>
        public List<KeyValuePair<string, List<int>>> Kinds { get; } = new List<KeyValuePair<string, List<int>>>();

        /// <summary>The numbers of a kind (names without regard to case), empty when it has none.</summary>
        public List<int> Of(string kind)
        {
            return Kinds.Where(k => string.Equals(k.Key, kind, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Value)
                .FirstOrDefault() ?? new List<int>();
        }

        /// <summary>Reads "NN-NN-...[, Name: N]..."; null when the text has another shape.</summary>
        public static DrawShape Parse(string numbers)
        {
            if (string.IsNullOrWhiteSpace(numbers))
            {
                return null;
            }
            var shape = new DrawShape();
            var parts = numbers.Split(',');
            var main = new List<int>();
            foreach (var text in parts[0].Split('-'))
            {
                int n;
                if (!TryNumber(text, out n))
                {
                    return null;
                }
                main.Add(n);
            }
            shape.Kinds.Add(new KeyValuePair<string, List<int>>(string.Empty, main));
            foreach (var part in parts.Skip(1))
            {
                var colon = part.IndexOf(':');
                int n;
                if (colon < 0 || !TryNumber(part.Substring(colon + 1), out n))
                {
                    return null;
                }
                var name = part.Substring(0, colon).Trim();
                if (name.Length == 0)
                {
                    return null;
                }
                var kind = shape.Kinds.FirstOrDefault(k => string.Equals(k.Key, name, StringComparison.OrdinalIgnoreCase));
                if (kind.Value == null)
                {
                    shape.Kinds.Add(new KeyValuePair<string, List<int>>(name, new List<int> { n }));
                }
                else
                {
                    kind.Value.Add(n);
                }
            }
            return shape;
        }

        /// <summary>A ball number: digits only (leading zeros allowed).</summary>
        static bool TryNumber(string text, out int n)
        {
            text = text.Trim();
            n = 0;
            return text.Length > 0 && text.Length < 6 && text.All(char.IsAsciiDigit) && int.TryParse(text, out n);
        }
    }
}
