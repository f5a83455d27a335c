/*
 * Checks how expressions from ExpressionFactory read cells of an ExDataTable row passed as the
 * "row" parameter, where a bracketed name selects a column by ColumnName. GetTable builds a fresh
 * table for every test, with columns A and B and four rows of string cells. Because of this, a
 * test can clear or change cells without affecting the others. The expected results show + joining
 * text, INT turning digit strings into numbers, and CONCAT joining its arguments as text.
 */
using System;

using DALRETRO.Infrastructure.Expressions;

using DALRETRO.Infrastructure.Import;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Expressions
{
    [TestClass]
    public class ExpressionDataTableTest 
    {
        ExDataTable GetTable() 
        {
            var d = DateTime.Today;

            // The table is constructed with today's date, which none of these tests read.
            var dt = new ExDataTable(d);

            var col1 = dt.AddColumn();

            col1.ColumnName = "A";

            var col2 = dt.AddColumn();

            col2.ColumnName = "B";

            var row1 = dt.AddRow();

            var row2 = dt.AddRow();

            var row3 = dt.AddRow();

            var row4 = dt.AddRow();

            // Each cell is built with its own column and row and stored under that column. Every
            // value is a string, including the comma decimals used by the addition test.
            row1[col1] = new CellDataType(col1, row1, "1");

            row2[col1] = new CellDataType(col1, row2, "2");

            row3[col1] = new CellDataType(col1, row3, "3,556");

            row4[col1] = new CellDataType(col1, row4, "00000");

            row1[col2] = new CellDataType(col2, row1, "test1");

            row2[col2] = new CellDataType(col2, row2, "test1");

            row3[col2] = new CellDataType(col2, row3, "9,9999");

            row4[col2] = new CellDataType(col2, row4, "00001");



            return dt;
        }

        [TestMethod]
        public void ExpressionDataTable_GetRowValuesTest()
        {
            ExDataTable dt = GetTable();

            var expr = ExpressionFactory.CreateExpression("[A]+[B]");

            expr.Parameters["row"] = dt.Rows[0];

            // Row 0 holds "1" and "test1", and + concatenates them as text to give "1test1".
            Assert.AreEqual("1test1", expr.Evaluate());
        }

        [TestMethod]
        public void ExpressionDataTable_ShoudBeEmptyIfNullField()
        {
            ExDataTable dt = GetTable();

            var expr = ExpressionFactory.CreateExpression("[A]+[B]");

            // Clears both cells by index. The test expects the expression to yield an empty string
            // for null cells rather than throw.
            dt.Rows[0][0] = null;

            dt.Rows[0][1] = null;

            expr.Parameters["row"] = dt.Rows[0];

            Assert.AreEqual(string.Empty, expr.Evaluate());
        }

        [TestMethod]
        public void ExpressionDataTable_Plus_Test()
        {
            ExDataTable dt = GetTable();

            var expr = ExpressionFactory.CreateExpression("INT([A])+INT([B])");

            expr.Parameters["row"] = dt.Rows[2];

            object res = expr.Evaluate();

            // Row 2 holds "3,556" and "9,9999". INT is expected to read the comma as a decimal
            // separator and keep the fraction, so 3.556 + 9.9999 = 13.5559, with double rounding
            // in the last digit.
            Assert.AreEqual(13.555900000000001, res);
        }


        [TestMethod]
        public void ExpressionDataTable_CONCAT_Test()
        {
            ExDataTable dt = GetTable();

            var expr = ExpressionFactory.CreateExpression("CONCAT(INT([A]),INT([B]))");

            expr.Parameters["row"] = dt.Rows[3];            

            object res = expr.Evaluate();

            // Row 3 holds "00000" and "00001". INT turns them into 0 and 1, and CONCAT joins them
            // as text into "01".
            Assert.AreEqual("01", res);
        }

        [TestMethod]
        public void ExpressionDataTable_CONCAT_One_Test()
        {
            ExDataTable dt = GetTable();

            var expr = ExpressionFactory.CreateExpression("CONCAT(INT([A]))");

            expr.Parameters["row"] = dt.Rows[3];

            object res = expr.Evaluate();

            // With a single argument, CONCAT returns just its text form, here "0" from "00000".
            Assert.AreEqual("0", res);
        }


    }
}
