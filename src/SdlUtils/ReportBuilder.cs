/*
 * Makes a report's parts: a blank section, a column set from nine explicit values, and rows and
 * cells. Rows and cells come either fully specified or through short overloads that fill in
 * defaults. The short overloads forward to the full ones with entity id -1, entity type cast from
 * -1, no bold or italic, empty colours and zero indent. A short-form row also gets zero height,
 * and a short-form cell gets left alignment.
 */
namespace SdlUtils.Structs
{
    /// <summary>
    /// Makes the sections, columns, rows and cells of a report.
    /// </summary>
    public class ReportBuilder
    {
        public enum HorizontalAlignment
        {
            Left,
            Right
        }

        public Report.Section NewSection()
        {
            return new Report.Section();
        }

        public Report.Column NewColumn(string header, bool visible, bool bold, string foreColor, string backColor,
            int width, int indent, int span, HorizontalAlignment alignment)
        {
            // No argument is checked, so a null header or a negative width passes through
            // unchanged.
            return new Report.Column
            {
                Header = header, Visible = visible, Bold = bold, ForeColor = foreColor, BackColor = backColor,
                Width = width, Indent = indent, Span = span, Alignment = alignment
            };
        }

        public Report.Row NewRow()
        {
            // The -1 entity id and type mark a row tied to no entity; empty strings rather than
            // null stand for no colour.
            return NewRow(-1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0, 0);
        }

        public Report.Row NewRow(int entityId, Report.EntityTypeEnum entityType, bool bold, bool italic,
            string foreColor, string backColor, int indent, int height)
        {
            return new Report.Row
            {
                EntityId = entityId, EntityType = entityType, Bold = bold, Italic = italic,
                ForeColor = foreColor, BackColor = backColor, Indent = indent, Height = height
            };
        }

        public Report.Cell NewCell(string text)
        {
            // A short-form cell is always left-aligned; a right-aligned cell needs the full
            // overload.
            return NewCell(text, -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0, HorizontalAlignment.Left);
        }

        public Report.Cell NewCell(string text, int entityId, Report.EntityTypeEnum entityType, bool bold, bool italic,
            string foreColor, string backColor, int indent, HorizontalAlignment alignment)
        {
            return new Report.Cell
            {
                Text = text, EntityId = entityId, EntityType = entityType, Bold = bold, Italic = italic,
                ForeColor = foreColor, BackColor = backColor, Indent = indent, Alignment = alignment
            };
        }
    }
}
