using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace DALRETRO.Infrastructure.Helper
{
    /// <summary>
    /// Reads pasted tables: rich text through the WPF rich text reader (on an STA thread), and
    /// plain text as tab-separated lines.
    /// </summary>
    public static class RtfLoader
    {
        /// <summary>
        /// The first table of the rich text, or its first block when it holds no table; null
        /// when the text gives no blocks.
        /// </summary>
        public static Block GetBlock(string rtf)
        {
            var document = new FlowDocument();
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(rtf)))
            {
                range.Load(stream, DataFormats.Rtf);
            }
            return FindTable(document.Blocks) ?? document.Blocks.FirstBlock;
        }

        private static Table FindTable(BlockCollection blocks)
        {
            foreach (var block in blocks)
            {
                if (block is Table table)
                    return table;
                if (block is Section section)
                {
                    var inner = FindTable(section.Blocks);
                    if (inner != null)
                        return inner;
                }
            }
            return null;
        }

        /// <summary>
        /// The texts of the table's cells by their positions: a cell spanning several columns or
        /// rows leaves empty texts at the positions it covers, so the following cells keep their
        /// columns. Spans do not reach from one row group into the next. A row is as long as its
        /// last occupied position.
        /// </summary>
        public static List<string[]> ParseTableRows(Table table)
        {
            var result = new List<string[]>();
            foreach (var group in table.RowGroups)
            {
                // The positions covered from rows above: column -> rows still covered.
                var covered = new Dictionary<int, int>();
                foreach (var row in group.Rows)
                {
                    var cells = new Dictionary<int, string>();
                    foreach (var pair in covered.Where(p => p.Value > 0))
                        cells[pair.Key] = string.Empty;

                    int column = 0;
                    foreach (var cell in row.Cells)
                    {
                        while (cells.ContainsKey(column))
                            column++;
                        cells[column] = CellText(cell);
                        int columnSpan = Math.Max(cell.ColumnSpan, 1);
                        int rowSpan = Math.Max(cell.RowSpan, 1);
                        for (int i = 0; i < columnSpan; i++)
                        {
                            if (i > 0)
                                cells[column + i] = string.Empty;
                            if (rowSpan > 1)
                                covered[column + i] = rowSpan;
                        }
                        column += columnSpan;
                    }

                    foreach (var key in covered.Keys.ToList())
                        covered[key]--;

                    int width = cells.Count == 0 ? 0 : cells.Keys.Max() + 1;
                    var texts = new string[width];
                    for (int i = 0; i < width; i++)
                    {
                        string text;
                        texts[i] = cells.TryGetValue(i, out text) ? text : string.Empty;
                    }
                    result.Add(texts);
                }
            }
            return result;
        }

        /// <summary>The cell's paragraphs joined by line breaks; a line break inside a paragraph stays one.</summary>
        private static string CellText(TableCell cell)
        {
            return string.Join("\n", cell.Blocks.Select(BlockText));
        }

        private static string BlockText(Block block)
        {
            var paragraph = block as Paragraph;
            if (paragraph != null)
                return InlinesText(paragraph.Inlines);
            return new TextRange(block.ContentStart, block.ContentEnd).Text.Replace("\r\n", "\n").TrimEnd('\n');
        }

        private static string InlinesText(InlineCollection inlines)
        {
            var text = new StringBuilder();
            foreach (var inline in inlines)
            {
                if (inline is Run run)
                    text.Append(run.Text);
                else if (inline is LineBreak)
                    text.Append('\n');
                else if (inline is Span span)
                    text.Append(InlinesText(span.Inlines));
            }
            return text.ToString();
        }

        /// <summary>
        /// Plain text split into lines (CR LF or LF) and the lines into tab-separated cells; the
        /// empty line after the last line break is no row.
        /// </summary>
        public static List<string[]> SplitPastedText(string text)
        {
            var lines = text.Replace("\r\n", "\n").Split('\n').ToList();
            if (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                lines.RemoveAt(lines.Count - 1);
            return lines.Select(l => l.Split('\t')).ToList();
        }
    }
}
