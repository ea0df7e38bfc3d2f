// Stand-in for the Android device (the host): the screen, read from the shown page's element tree
// (no renderer): title bar, toolbar, tabs, labels, buttons, entries, sliders, list rows and dialogs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Stubs.Device
{
    /// <summary>A list row on the screen: a group header or an item's cell.</summary>
    internal sealed class Row
    {
        public ListView List;
        public int Group;
        public int Index;
        public Cell Cell;
        public bool IsHeader;
    }

    /// <summary>Reads the screen; runs on the main loop.</summary>
    internal static class ScreenReader
    {
        /// <summary>The screen as text, one element per line.</summary>
        internal static string Render()
        {
            var lines = new List<string>();
            var top = PageTracker.Top;
            if (top == null)
            {
                lines.Add("(nothing shown)");
            }
            else
            {
                AddBar(lines);
                foreach (var page in PageTracker.Shown)
                {
                    if (page is MultiPage<Page> tabs)
                    {
                        lines.Add("tabs: " + string.Join(" ", tabs.Children.Select(tab => tab == tabs.CurrentPage ? "[*" + tab.Title + "*]" : "[" + tab.Title + "]")));
                    }
                }
                if (PageTracker.Shown.Any(page => page.IsBusy))
                {
                    lines.Add("(busy)");
                }
                var number = 0;
                foreach (var element in Visible(top))
                {
                    AddElement(element, lines, ref number);
                }
            }
            AddDialog(lines);
            var text = new StringBuilder();
            foreach (var line in lines)
            {
                text.Append(line).Append('\n');
            }
            return text.ToString();
        }

        /// <summary>The visible elements under the root, in order; a ListView's rows are not walked (see Rows).</summary>
        internal static IEnumerable<Element> Visible(Element root)
        {
            // Only IsVisible hides an element here; one with Opacity 0 or outside the screen is
            // still listed, unlike on a device.
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }
                if (child is Page)
                {
                    continue;
                }
                yield return child;
                if (child is ListView || child is Button || child is Label || child is Entry || child is Slider)
                {
                    continue;
                }
                foreach (var inner in Visible(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>The rows of the visible lists on the page on top, numbered from 1 in this order.</summary>
        internal static List<Row> Rows()
        {
            var rows = new List<Row>();
            var top = PageTracker.Top;
            if (top != null)
            {
                foreach (var list in Visible(top).OfType<ListView>())
                {
                    rows.AddRange(Rows(list));
                }
            }
            return rows;
        }

        /// <summary>The toolbar items of the shown pages, as the title bar shows them.</summary>
        internal static List<ToolbarItem> ToolbarItems()
        {
            var items = new List<ToolbarItem>();
            if (HasBar())
            {
                foreach (var page in PageTracker.Shown)
                {
                    foreach (var item in page.ToolbarItems)
                    {
                        if (!items.Contains(item))
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>A list's rows: with grouping, each group's header then its items; cells come from the list's templated items.</summary>
        static IEnumerable<Row> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    yield return new Row { List = list, Group = g, Index = -1, Cell = group.HeaderContent, IsHeader = true };
                    for (var i = 0; i < group.Count; i++)
                    {
                        yield return new Row { List = list, Group = g, Index = i, Cell = group[i] };
                    }
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    yield return new Row { List = list, Group = -1, Index = i, Cell = items[i] };
                }
            }
        }

        static void AddElement(Element element, List<string> lines, ref int number)
        {
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (text.Length > 0)
                    {
                        lines.Add(text);
                    }
                    break;
                case Button button:
                    lines.Add("[" + Clean(button.Text) + "]" + (button.IsEnabled ? "" : " (disabled)"));
                    break;
                case Entry entry:
                    lines.Add("entry: \"" + entry.Text + "\"" + (string.IsNullOrEmpty(entry.Text) && !string.IsNullOrEmpty(entry.Placeholder) ? " (" + entry.Placeholder + ")" : "") + (entry.IsEnabled ? "" : " (disabled)"));
                    break;
                case Slider slider:
                    lines.Add("slider: " + Number(slider.Value) + " (" + Number(slider.Minimum) + ".." + Number(slider.Maximum) + ")");
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        lines.Add("(activity indicator)");
                    }
                    break;
                case ListView list:
                    AddList(list, lines, ref number);
                    break;
            }
        }

        static void AddList(ListView list, List<string> lines, ref int number)
        {
            var controller = (IListViewController)list;
            if (list.IsRefreshing)
            {
                lines.Add("(refreshing)");
            }
            AddPart(controller.HeaderElement, lines, ref number);
            foreach (var row in Rows(list))
            {
                number++;
                lines.Add("  " + number + ". " + (row.IsHeader ? "== " + CellText(row.Cell) + " ==" : CellText(row.Cell)) + Actions(row.Cell));
            }
            AddPart(controller.FooterElement, lines, ref number);
        }

        static void AddPart(Element part, List<string> lines, ref int number)
        {
            if (part is Label || part is Button)
            {
                AddElement(part, lines, ref number);
            }
            else if (part is VisualElement visual && visual.IsVisible)
            {
                foreach (var element in Visible(part))
                {
                    AddElement(element, lines, ref number);
                }
            }
        }

        /// <summary>A cell on one line: its visible labels (and buttons), joined.</summary>
        static string CellText(Cell cell)
        {
            var parts = new List<string>();
            switch (cell)
            {
                case null:
                    break;
                case ViewCell viewCell:
                    if (viewCell.View != null && viewCell.View.IsVisible)
                    {
                        var inner = new List<string>();
                        var number = 0;
                        AddElement(viewCell.View, inner, ref number);
                        foreach (var element in Visible(viewCell.View))
                        {
                            AddElement(element, inner, ref number);
                        }
                        parts.AddRange(inner);
                    }
                    break;
                case TextCell textCell:
                    parts.Add(Clean(textCell.Text));
                    parts.Add(Clean(textCell.Detail));
                    break;
                case SwitchCell switchCell:
                    parts.Add(Clean(switchCell.Text));
                    parts.Add(switchCell.On ? "on" : "off");
                    break;
                case EntryCell entryCell:
                    parts.Add(Clean(entryCell.Label));
                    parts.Add("\"" + entryCell.Text + "\"");
                    break;
            }
            return string.Join(" | ", parts.Where(part => part.Length > 0));
        }

        static string Actions(Cell cell)
        {
            if (cell == null || !cell.HasContextActions)
            {
                return "";
            }
            return "  [hold: " + string.Join(", ", cell.ContextActions.Select(action => Clean(action.Text))) + "]";
        }

        /// <summary>The title bar: the title of the navigation page's current page and the toolbar items.</summary>
        static void AddBar(List<string> lines)
        {
            if (!HasBar())
            {
                lines.Add("== (no title bar) ==");
                return;
            }
            var title = Clean(BarPage().Title);
            lines.Add("== " + (title.Length > 0 ? title : "(no title)") + " ==");
            var items = ToolbarItems();
            var primary = items.Where(item => item.Order != ToolbarItemOrder.Secondary).Select(ItemText).ToList();
            var secondary = items.Where(item => item.Order == ToolbarItemOrder.Secondary).Select(ItemText).ToList();
            if (primary.Count > 0 || secondary.Count > 0)
            {
                lines.Add("toolbar: " + string.Join(" ", primary) + (secondary.Count > 0 ? (primary.Count > 0 ? " " : "") + "menu: " + string.Join(" ", secondary) : ""));
            }
        }

        static string ItemText(ToolbarItem item)
        {
            return "[" + Clean(item.Text) + "]" + (item.IsEnabled ? "" : " (disabled)");
        }

        /// <summary>The page the title bar belongs to: the current page of the innermost navigation page, else the MainPage.</summary>
        static Page BarPage()
        {
            var shown = PageTracker.Shown;
            for (var i = shown.Count - 2; i >= 0; i--)
            {
                if (shown[i] is NavigationPage)
                {
                    return shown[i + 1];
                }
            }
            return shown.Count > 0 ? shown[0] : null;
        }

        static bool HasBar()
        {
            var page = BarPage();
            return page != null && NavigationPage.GetHasNavigationBar(page);
        }

        static void AddDialog(List<string> lines)
        {
            var dialog = Dialogs.Top;
            if (dialog == null)
            {
                return;
            }
            lines.Add("-- " + dialog.Kind + (string.IsNullOrEmpty(dialog.Title) ? "" : ": " + Clean(dialog.Title)) + " --");
            if (!string.IsNullOrEmpty(dialog.Message))
            {
                lines.Add(Clean(dialog.Message));
            }
            lines.Add(string.Join(" ", dialog.Buttons.Select(button => "[" + Clean(button) + "]")));
            if (Dialogs.Count > 1)
            {
                lines.Add("(" + (Dialogs.Count - 1) + " more dialog" + (Dialogs.Count > 2 ? "s" : "") + " behind)");
            }
        }

        /// <summary>A label's text: its formatted text's spans joined, else its text.</summary>
        internal static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
            {
                return Clean(string.Concat(label.FormattedText.Spans.Select(span => span.Text)));
            }
            return Clean(label.Text);
        }

        /// <summary>Text on one line: line breaks and runs of spaces become one space.</summary>
        internal static string Clean(string text)
        {
            // Line breaks in text become spaces here, where a device screen shows them as separate
            // lines.
            return text == null ? "" : Regex.Replace(text, @"\s+", " ").Trim();
        }

        static string Number(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
