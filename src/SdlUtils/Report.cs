/*
 * Holds a finished report as plain data: a title and notes fixed at construction, and a list of
 * sections, each with its own column list and row list, rows holding cells. Columns, rows and
 * cells carry formatting such as colours, bold, indent and alignment, and rows and cells also an
 * entity id and type. Nothing here renders or checks these values, so a row's cell count is not
 * tied to its section's column count.
 */
using System.Collections.Generic;

namespace SdlUtils.Structs
{
    /// <summary>
    /// A report: its title, its notes and its sections, each a table of columns and rows.
    /// </summary>
    public class Report
    {
        /// <summary>
        /// The enum declares no members, so any entity type stored in a row or cell is a cast
        /// number; the builder uses -1 for none.
        /// </summary>
        public enum EntityTypeEnum
        {
        }

        public class Section
        {
            /// <summary>
            /// These getter-only lists start empty and can be filled but not replaced.
            /// </summary>
            public List<Column> Columns { get; } = new List<Column>();
            public List<Row> Rows { get; } = new List<Row>();
        }

        public class Column
        {
            public string Header { get; set; }
            public bool Visible { get; set; }
            public bool Bold { get; set; }
            public string ForeColor { get; set; }
            public string BackColor { get; set; }
            public int Width { get; set; }
            public int Indent { get; set; }
            public int Span { get; set; }
            public ReportBuilder.HorizontalAlignment Alignment { get; set; }
        }

        public class Row
        {
            public List<Cell> Cells { get; } = new List<Cell>();
            public int EntityId { get; set; }
            public EntityTypeEnum EntityType { get; set; }
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            public string ForeColor { get; set; }
            public string BackColor { get; set; }
            public int Indent { get; set; }
            public int Height { get; set; }
        }

        public class Cell
        {
            public string Text { get; set; }
            public int EntityId { get; set; }
            public EntityTypeEnum EntityType { get; set; }
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            public string ForeColor { get; set; }
            public string BackColor { get; set; }
            public int Indent { get; set; }
            public ReportBuilder.HorizontalAlignment Alignment { get; set; }
        }

        public Report(string title, List<string> notes)
        {
            Title = title;
            // The notes list is kept by reference, not copied, so later changes by the caller show
            // in the report.
            Notes = notes;
        }

        public string Title { get; }
        public List<string> Notes { get; }
        public List<Section> Sections { get; } = new List<Section>();

        /// <summary>
        /// Appends without checks, so sections keep the order they were added in and the same
        /// section can appear twice.
        /// </summary>
        public void AddSection(Section section)
        {
            Sections.Add(section);
        }
    }
}
