/*
 * Checks the two chart builders in Drawing against one fixed two-month production set. Each test
 * draws into a fresh PlotModel, checks the single series it adds, and checks texts read from the
 * rendered chart. Texts renders the chart to SVG and collects each text element's content, so the
 * assertions see labels as they are actually drawn.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Modbusbutton3;
using OxyPlot;
using OxyPlot.Series;
using Xunit;

namespace Modbusbutton3.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// Jan at 1500 and Feb at 2500; both tests also pass 2500 as the value just before the last
        /// argument.
        /// </summary>
        static DrawModel Production() => new DrawModel
        {
            RetList = new List<DrawModel>
            {
                new DrawModel { XValue = 1, DataValue1 = 1500, XLabel = "Jan" },
                new DrawModel { XValue = 2, DataValue1 = 2500, XLabel = "Feb" },
            }
        };

        /// <summary>The texts of the chart as it is drawn.</summary>
        static string[] Texts(PlotModel model) =>
            Regex.Matches(SvgExporter.ExportToString(model, 400, 300, false), ">([^<]+)</text>")
                .Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void ColumnChartShowsEachItemsLabelAndShortValues()
        {
            var saved = CultureInfo.CurrentCulture;
            // The invariant culture fixes number formatting for the "1K" and "3K" texts, and the
            // finally block restores the caller's culture even when an assertion fails.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var model = new PlotModel();
                Drawing.drawColumnPic(Production(), model, "", "XValue", "XLabel", "kWh", "DataValue1", 2500, 1);

                var column = Assert.IsType<ColumnSeries>(Assert.Single(model.Series));
                Assert.Equal("DataValue1", column.ValueField);
                var texts = Texts(model);
                Assert.Contains("Jan", texts);
                Assert.Contains("Feb", texts);
                Assert.Contains("1K", texts);
                Assert.Contains("3K", texts);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void AreaChartIsASmoothCurveOverTheItems()
        {
            var model = new PlotModel();
            Drawing.drawAreaPic(Production(), model, "", "XValue", "XLabel", "kW", "DataValue1", 2500, 1);

            var area = Assert.IsType<AreaSeries>(Assert.Single(model.Series));
            Assert.Equal(("XValue", "DataValue1"), (area.DataFieldX, area.DataFieldY));
            // Assert.Same requires the library's CanonicalSpline instance itself, so a different
            // algorithm object fails even if it draws the same curve.
            Assert.Same(InterpolationAlgorithms.CanonicalSpline, area.InterpolationAlgorithm);
            Assert.Contains("Feb", Texts(model));
        }
    }
}
