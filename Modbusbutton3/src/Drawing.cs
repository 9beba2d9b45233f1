/*
 * Builds OxyPlot charts from the items in a DrawModel's RetList. drawColumnPic and drawAreaPic
 * each add one series, a bottom category axis and a left value axis to a PlotModel the caller
 * owns. Field names arrive as strings that OxyPlot reads off each list item. Nothing is removed
 * from the model first, so a second call on the same model adds another set of series and axes.
 */
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using OxyPlot.Axes;

namespace Modbusbutton3
{
	public class Drawing
	{
		public static void drawColumnPic (DrawModel DataModel, PlotModel model,  string xtitle, string xvalue,string xlabel, string ytitle, string cvalue,double MaxY,int MajorStep)
		{
			// Series and X axis both read DataModel.RetList, so each column lines up with the
			// label from the same item.
			drawColumn(DataModel,model,cvalue);
			drawX(DataModel,model,xtitle,xlabel, MajorStep);
			drawY(DataModel,model,ytitle,MaxY);
		}


		public static void drawAreaPic (DrawModel DataModel, PlotModel model,  string xtitle, string xvalue,string xlabel, string ytitle, string yvalue,double MaxY,int MajorStep)
		{
			drawArea(DataModel,model,xvalue,yvalue);
			drawX(DataModel ,model,xtitle,xlabel, MajorStep);
			drawY(DataModel,model,ytitle, MaxY);
		}

		public static void drawX(DrawModel DataModel,PlotModel  model, string xtitle, string xlabel,int MajorStep)
		{
			// LabelField names the item property shown under each category, and MajorStep spaces
			// the labels, so 2 labels every second item.
			var categoryAxis = new CategoryAxis 
			{ 
			Title = xtitle, ItemsSource = DataModel.RetList, 
			FontSize = 10, 
			LabelField = xlabel,
			Position = AxisPosition.Bottom,
			IsZoomEnabled = false, 
			IsPanEnabled = false,
			MajorStep = MajorStep,
			};
			model.Axes.Add(categoryAxis);
		}

		public static void drawY(DrawModel DataModel,PlotModel model, string ytitle,double MaxY)
		{
			// Maximum is 1.2 times MaxY, so MaxY 500 gives an axis top of 600 and leaves headroom
			// above the tallest value.
			var linearAxis2 = new LinearAxis{ 
				Title = ytitle, Position = AxisPosition.Left, 
				IsZoomEnabled = false, 
				IsPanEnabled = false,
				LabelFormatter = (_formatter),
				Minimum = 0,
				Maximum = (double)MaxY *1.2,
			};
			model.Axes.Add(linearAxis2);
		}

		public static void drawColumn(DrawModel DataModel,PlotModel model,  string cvalue)
		{
			// ValueField set below names the property read as each column's height.
			var barSeries2 = new ColumnSeries { FillColor = OxyColors.LightBlue, ItemsSource = DataModel.RetList
			};
			barSeries2.ValueField = cvalue;
			barSeries2.IsStacked = true;
			model.Series.Add (barSeries2);
		}

		public static void drawPoint(DrawModel DataModel,PlotModel model , string xvalue, string yvalue)
		{
			// LineSeries joins the points with a line rather than drawing separate markers.
			var scatterSeries2 = new LineSeries { ItemsSource = DataModel.RetList 
			};
			scatterSeries2.DataFieldX=xvalue;
			scatterSeries2.DataFieldY = yvalue;
			scatterSeries2.Color=OxyColors.LightBlue;
			model.Series.Add (scatterSeries2);
		}

		public static void drawArea(DrawModel DataModel,PlotModel model  , string xvalue,string yvalue)
		{
			var scatterSeries2 = new AreaSeries { ItemsSource = DataModel.RetList 
			};
			scatterSeries2.DataFieldX=xvalue;
			scatterSeries2.DataFieldY = yvalue;
			scatterSeries2.Color=OxyColors.LightBlue;
			// The canonical spline smooths the edge between samples, so the filled curve can bend
			// past values between two points.
			scatterSeries2.InterpolationAlgorithm = InterpolationAlgorithms.CanonicalSpline;
			model.Series.Add (scatterSeries2);
		}

		/// <summary>
		/// Shortens tick labels: 2500 gives "2.5K", 3000000 gives "3M" and 4000000000 gives "4B".
		/// Values under 1000, negatives included, print unchanged.
		/// </summary>
		static string _formatter(double d) {
			if (d < 1000) {
				return string.Format ("{0}", d);
			} else if(d >= 1000 && d< 1000000){
				return string.Format("{0}K", d/1000);
			}else if(d >= 1000000 && d< 1000000000){
				return string.Format("{0}M", d/1000000);
			}else if (d >= 1000000000){
				return string.Format("{0}B", d/1000000000);
			}
			// Reached only for NaN, since every comparison above is false for it.
			return string.Format("{0}", d);
		}
	}
}
