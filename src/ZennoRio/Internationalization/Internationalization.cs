/*
 * Converts stored values to the units shown to the user and back, with one static class per
 * quantity. Stored values are square metres, metres, metres per second, litres per hectare and
 * kilograms per hectare. Each Units-style property reads the current account settings'
 * metric_units flag at call time and returns a short unit label. The To methods convert a stored
 * value and format it with that label. The From methods parse user text and convert it back by the
 * same label, so both directions follow the setting as it stands when called. Area also computes a
 * polygon's area in square metres from latitude and longitude points, and Time moves date-times
 * between UTC and device local time.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using App = Android.App;
using GoogleMap = Android.Gms.Maps.GoogleMap;

namespace ZennoRio.Internationalization
{
	/// <summary>
	/// Area localization class.  Only converts from M^2 to HA or Acres and does not take account of
	/// other area measurements from 20 century such as square feet etc.
	/// </summary>
	public class Area
	{
		public const string Acres = "acr";
		public const string Hectares = "ha";

		/// <summary>
		/// strUnits can only be Metric or US, so the empty default is never returned: metric_units
		/// true gives ha and false gives acr.
		/// </summary>
		public static string Units
		{
			get
			{
                string strUnits = string.Empty; 

    			if (AccountMgr.Instance.CurrentAccountSettings.metric_units)
                {
                    strUnits = "Metric"; 
                }
                else
                {
                    strUnits = "US"; 
                }

                string strDefaultUnits = "";

                switch (strUnits)
                {
                    case "Metric":
                        strDefaultUnits = Area.Hectares;
                        break;
                    case "US":
                        strDefaultUnits = Area.Acres;
                        break;
                    default:
                        break;
                }

                return strDefaultUnits;
            }
		}

		/// <summary>
		/// Private constructor, since every member is static.
		/// </summary>
		Area()
		{
		}

		/// <summary>
		/// 1 ha is 10,000 m², so 25,000 m² gives 2.5.
		/// </summary>
		public static double SquareMetresToHectares(double Val)
		{
			return Val * 0.0001;
		}

		public static double HectaresToSquareMetres(double Val)
		{
			return Val / 0.0001;
		}

		/// <summary>
		/// The factor is acres per square metre: 10,000 m² × 0.000247105381 ≈ 2.471 acres.
		/// </summary>
		public static double SquareMetresToAcres(double Val)
		{
			return Val * 0.000247105381;
		}

		public static double AcresToSquareMetres(double Val)
		{
			return Val / 0.000247105381;
		}

		/// <summary>
		/// Takes square metres. Any label other than acr falls to hectares, so 10,000 m² shows as
		/// "1.00" ha or "2.47" acr. F2 formats in the current culture, which Double.TryParse in
		/// FromDisplayUnits also uses, so the decimal separator survives a round trip.
		/// </summary>
		public static void ToDisplayUnits(double InVal, out string OutVal, out string OutUnits)
		{
			OutUnits = Area.Units;
			switch (OutUnits)
			{
				case Area.Acres: OutVal = Area.SquareMetresToAcres(InVal).ToString("F2"); break;
				case Area.Hectares:
				default: OutVal = Area.SquareMetresToHectares(InVal).ToString("F2"); break;
			}
		}

		/// <summary>
		/// Makes the same unit choice as the string overload but returns the unrounded number, for
		/// callers that format it themselves.
		/// </summary>
		public static Double ToDisplayUnits(Double InVal)
		{
			switch (Area.Units)
			{
				case Area.Acres: return Area.SquareMetresToAcres(InVal); 
				case Area.Hectares:
				default: return Area.SquareMetresToHectares(InVal);
			}
		}

		/// <summary>
		/// Converts the from display units.
		/// </summary>
		/// <param name="Val">Val.</param>
		public static double FromDisplayUnits(string Val)
		{
			// Returns square metres. Text that does not parse logs an error and returns 0, which
			// callers cannot tell apart from a real zero. The switch has no default, but Units
			// only yields acr or ha, so a parsed value is always converted. For example, "2.5" in
			// metric mode gives 25,000.
			double ret = 0;

			if (Double.TryParse(Val, out ret))
			{
				switch (Area.Units)
				{
					case Area.Acres: ret = Area.AcresToSquareMetres(ret); break;
					case Area.Hectares: ret = Area.HectaresToSquareMetres(ret); break;
				}	
			}
			else
			{
				Console.WriteLine("ERROR: FromDisplayUnits: Cannot parse area string " + Val);
			}

			return ret;
		}

        /// <summary>
        /// Calculates the area of the given polygon.
        /// Equator Radius = 6378137 m (Period = 40075.16 km)
        /// Polar Radius = 6356752.3 m (Period = 40007.863 km)
        /// so an average Radius = 6367460 m
        /// And parallel circumference is 2 * PI * Radius * cos(Lat)
        /// and meridian circumference is 2 * PI * Radius.
        /// There are 360 arc degrees of each.
        /// </summary>
        /// <param name="points">Points of the polygon (a closed filled polygon).</param>
        /// <returns>Area of polygon.</returns>
        public static double CalculateArea(List<GeoPos> points)
        {
            // Mean of the equatorial and polar radii. One degree of arc along a meridian is then
            // about 111,133 m.
            double radiusE = 6367460.0;
            double degToMetres = 2 * Math.PI * radiusE / 360.0;
            double rad = Math.PI / 180;

            double area = 0;

            // Projects each point to flat metres: x is longitude scaled by the cosine of that
            // point's own latitude, and y is latitude. The shoelace formula is then applied to the
            // projected points.
            for (int i = 0; i < points.Count; i++)
            {
                // On the last point j wraps to 0, which adds the closing edge, so the list need
                // not repeat its first point. If it does repeat it, that edge adds zero. Lists
                // with fewer than three points give 0.
                int j = (i + 1) % points.Count;

                double x1 = points[i].Lon * degToMetres * Math.Cos(points[i].Lat * rad);
                double y1 = points[i].Lat * degToMetres;
                double x2 = points[j].Lon * degToMetres * Math.Cos(points[j].Lat * rad);
                double y2 = points[j].Lat * degToMetres;

                area += (x1 * y2) - (x2 * y1);
            }

            // The sum is twice the signed area, positive for anticlockwise order. Halving it and
            // taking Abs gives square metres whatever the winding.
            return Math.Abs(area / 2);
        }
	}

	/// <summary>
	/// Length localization class.  Only converts from meters to miles, kilometres, feet, inches, and centimetres.  Don't use for
	/// other units which were used in the previous centuriy, such as Gunter's chain, Rod, perch, hand etc.
	/// </summary>
	public class Length
	{
		public const string Miles = "mi";
		public const string Kilometres = "km";
		public const string Feet = "'";
		public const string Metres = "m";
		public const string Inches = "\"";
		public const string Centimetres = "cm";

        /// <summary>
        /// BigUnits, MediumUnits and SmallUnits each map the metric_units flag to a pair: km or mi,
        /// m or ft, and cm or in. As with Area.Units, the result is never empty.
        /// </summary>
        public static string BigUnits
        {
            get
            {
                string strUnits = string.Empty;

                if (AccountMgr.Instance.CurrentAccountSettings.metric_units)
                {
                    strUnits = "Metric";
                }
                else
                {
                    strUnits = "US";
                }

                string strDefaultUnits = "";

                switch (strUnits)
                {
                    case "Metric":
                        strDefaultUnits = Length.Kilometres;
                        break;
                    case "US":
                        strDefaultUnits = Length.Miles;
                        break;
                    default:
                        break;
                }

                return strDefaultUnits;
            }
        }

        public static string MediumUnits
        {
            get
            {
                string strUnits = string.Empty;

                if (AccountMgr.Instance.CurrentAccountSettings.metric_units)
                {
                    strUnits = "Metric";
                }
                else
                {
                    strUnits = "US";
                }

                string strDefaultUnits = "";

                switch (strUnits)
                {
                    case "Metric":
                        strDefaultUnits = Length.Metres;
                        break;
                    case "US":
                        strDefaultUnits = Length.Feet;
                        break;
                    default:
                        break;
                }

                return strDefaultUnits;
            }
        }

        public static string SmallUnits
        {
            get
            {
                string strUnits = string.Empty;

                if (AccountMgr.Instance.CurrentAccountSettings.metric_units)
                {
                    strUnits = "Metric";
                }
                else
                {
                    strUnits = "US";
                }

                string strDefaultUnits = "";

                switch (strUnits)
                {
                    case "Metric":
                        strDefaultUnits = Length.Centimetres;
                        break;
                    case "US":
                        strDefaultUnits = Length.Inches;
                        break;
                    default:
                        break;
                }

                return strDefaultUnits;
            }
        }

		Length()
		{
		}

		public static double MetresToKilometres(double Val)
		{
			return Val * 0.001;
		}

		public static double KilometresToMetres(double Val)
		{
			return Val / 0.001;
		}

		public static double MetresToMiles(double Val)
		{
			return Val * 0.000621371192;
		}

		public static double MilesToMetres(double Val)
		{
			return Val / 0.000621371192;
		}

		public static double MetresToFeet(double Val)
		{
			return Val * 3.2808399;
		}

		public static double FeetToMetres(double Val)
		{
			return Val / 3.2808399;
		}

		public static double MetresToCentimetres(double Val)
		{
			return Val * 100;
		}

		public static double CentimetresToMetres(double Val)
		{
			return Val / 100;
		}

		public static double MetresToInches(double Val)
		{
			return Val * 39.3700787;
		}

		public static double InchesToMetres(double Val)
		{
			return Val / 39.3700787;
		}

		/// <summary>
		/// Splits a length into whole feet and leftover inches. 1 m is 3.2808399 ft, which gives
		/// Feet 3 and Inches ≈ 3.37. Truncate rounds toward zero, so a negative length makes both
		/// parts negative.
		/// </summary>
		public static void MetresToFeetAndInches(double Val, out double Feet, out double Inches)
		{
			Feet = MetresToFeet(Val);
			double remainder = Math.Truncate(Feet);
			Inches = (Feet - remainder) * 12;
			Feet = remainder;
		}

		/// <summary>
		/// Reverses the split: 3 ft and 3.37 in give back about 1 m.
		/// </summary>
		public static double FeetAndInchesToMetres(double Feet, double Inches)
		{
			return Length.FeetToMetres(Feet) + Length.InchesToMetres(Inches);
		}

		/// <summary>
		/// Takes metres. 5,000 m shows as "5.00" km or "3.11" mi.
		/// </summary>
		public static void ToBigUnits(double InVal, out string OutVal, out string Units)
		{
			Units = Length.BigUnits;
			switch (Units)
			{
				case Length.Miles: OutVal = Length.MetresToMiles(InVal).ToString("F2"); break;
				case Length.Kilometres:
				default: OutVal = Length.MetresToKilometres(InVal).ToString("F2"); break;
			}
		}

		/// <summary>
		/// Returns metres. "2" in miles mode gives about 3,218.69 m, and unparsable text gives 0.
		/// </summary>
		public static double FromBigUnits(string Val)
		{
			double ret = 0;

			if (Double.TryParse(Val, out ret))
			{
				switch (Length.BigUnits)
				{
					case Length.Miles: ret = Length.MilesToMetres(ret); break;
					case Length.Kilometres: ret = Length.KilometresToMetres(ret); break;
				}
			}
			else
			{
				Console.WriteLine("ERROR: FromBigUnits: Cannot parse length string " + Val);
			}

			return ret;
		}

		/// <summary>
		/// Metres are the stored unit, so the metric branch formats the input unchanged. For US
		/// users 10 m shows as "32.81" ft.
		/// </summary>
		public static void ToMediumUnits(double inVal, out string outVal, out string units)
		{
			units = Length.MediumUnits;
			switch (units)
			{
				case Length.Feet: outVal = Length.MetresToFeet(inVal).ToString("F2"); break;
				case Length.Metres:
				default: outVal = inVal.ToString("F2"); break;
			}
		}

		public static double FromMediumUnits(string Val)
		{
			double ret = 0;

			if (Double.TryParse(Val, out ret))
			{
				switch (Length.MediumUnits)
				{
					case Length.Feet: ret = Length.FeetToMetres(ret); break;
					// Parsed metres are already the stored unit, so this case leaves the value as
					// is.
					case Length.Metres: ; break;
				}
			}
			else
			{
				Console.WriteLine("ERROR: FromMediumUnits: Cannot parse length string " + Val);
			}

			return ret;
		}

		/// <summary>
		/// 0.25 m shows as "25.00" cm or "9.84" in.
		/// </summary>
		public static void ToSmallUnits(double InVal, out string OutVal, out string units)
		{
			units = Length.SmallUnits;
			switch (units)
			{
				case Length.Inches: OutVal = Length.MetresToInches(InVal).ToString("F2"); break;
				case Length.Centimetres:
				default: OutVal = Length.MetresToCentimetres(InVal).ToString("F2"); break;
			}
		}

		public static double FromSmallUnits(string Val)
		{
			double ret = 0;

			if (Double.TryParse(Val, out ret))
			{
				switch (Length.SmallUnits)
				{
					case Length.Inches: ret = Length.InchesToMetres(ret); break;
					case Length.Centimetres: ret = Length.CentimetresToMetres(ret); break;
				}
			}
			else
			{
				Console.WriteLine("ERROR: FromSmallUnits: Cannot parse length string " + Val);
			}

			return ret;
		}
	}

	/// <summary>
	/// Speed localization class.  Converts from m/s to km/h or miles/h.
	/// </summary>
	public class Speed
	{
		public const string MilesPerHour = "mph";
		public const string KilometresPerHour = "kph";

		Speed()
		{
		}

		/// <summary>
		/// A null settings object falls to US, giving mph. Otherwise metric_units picks kph or mph.
		/// </summary>
		public static string Units
		{
			get
			{
                string strUnits = string.Empty;

                if (AccountMgr.Instance.CurrentAccountSettings != null &&
				    AccountMgr.Instance.CurrentAccountSettings.metric_units) {
					strUnits = "Metric";
				} else {
					strUnits = "US";
				}


                string strDefaultUnits = "";

                switch (strUnits)
                {
                    case "Metric":
                        strDefaultUnits = Speed.KilometresPerHour;
                        break;
                    case "US":
                        strDefaultUnits = Speed.MilesPerHour;
                        break;
                    default:
                        break;
                }

                return strDefaultUnits;
            }
		}
			
		public static double MetresPerSecondToKilometresPerHour(double Val)
		{
			return Val * 3.6;
		}

		public static double KilometresPerHourToMetresPerSecond(double Val)
		{
			return Val / 3.6;
		}

		public static double MetresPerSecondToMilesPerHour(double Val)
		{
			return Val * 2.23693629;
		}

		public static double MilesPerHourToMetresPerSecond(double Val)
		{
			return Val / 2.23693629;
		}

		/// <summary>
		/// Takes m/s and shows one decimal place. 10 m/s shows as "36.0" kph or "22.4" mph.
		/// </summary>
		public static void ToDisplayUnits(double InVal, out string OutVal, out string OutUnits)
		{
			OutUnits = Speed.Units;
			switch (OutUnits)
			{
				case Speed.MilesPerHour: OutVal = Speed.MetresPerSecondToMilesPerHour(InVal).ToString("F1"); break;
				case Speed.KilometresPerHour:
				default: OutVal = Speed.MetresPerSecondToKilometresPerHour(InVal).ToString("F1"); break;
			}
		}

		/// <summary>
		/// Returns m/s. "36" in kph mode gives 10, and unparsable text logs an error and gives 0.
		/// </summary>
		public static double FromDisplayUnits(string Val)
		{
			double ret = 0;

			if (Double.TryParse(Val, out ret))
			{
				switch (Speed.Units)
				{
					case Speed.MilesPerHour: ret = Speed.MilesPerHourToMetresPerSecond(ret); break;
					case Speed.KilometresPerHour: ret = Speed.KilometresPerHourToMetresPerSecond(ret); break;
				}
			}
			else
			{
				Console.WriteLine("ERROR: FromDisplayUnits: Cannot parse speed string " + Val);
			}

			return ret;
		}
	}

    public class Time
    {
        public Time() { }

        /// <summary>
        /// The round trip through a zone-less string drops the input's Kind, so the clock value is
        /// always read as UTC. ParseExact with AssumeUniversal then returns a local-kind time, and
        /// ToLocalTime leaves it unchanged. A server value of 12:00 shows as 13:00 on a device one
        /// hour ahead of UTC. Fractional seconds are lost because the format stops at ss.
        /// </summary>
        public static DateTime ToDisplayTime(DateTime serverTime)
        {
            return DateTime.ParseExact(serverTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal).ToLocalTime();
        }

        public static DateTime ToServerTime(DateTime displayTime)
        {
            // Unspecified and Local values are treated as device local time and shifted to UTC. A
            // Utc value comes back unchanged.
            return TimeZoneInfo.ConvertTimeToUtc(displayTime);
        }
    }

	/// <summary>
	/// Volume per area class.  Only converts from m^3/ha to gallons per ha or litres per acre.  Don't use
	/// for other units which were used in the previous century, such as bushels, tonnes, pints etc.
	/// </summary>
	public class VolumePerArea
	{
		public const string GallonsPerAcre = "gal/acr";
		public const string LitresPerHectare = "l/ha";

		VolumePerArea()
		{
		}

		/// <summary>
		/// Metric gives l/ha, the stored unit, and US gives gal/acr.
		/// </summary>
		public static string Units
		{
			get
			{
                string strUnits = string.Empty;

				if (AccountMgr.Instance.CurrentAccountSettings.metric_units) {
					strUnits = "Metric";
				} else {
					strUnits = "US";
				}

                string strDefaultUnits = "";

                switch (strUnits)
                {
                    case "Metric":
                        strDefaultUnits = VolumePerArea.LitresPerHectare;
                        break;
                    case "US":
                        strDefaultUnits = VolumePerArea.GallonsPerAcre;
                        break;
                    default:
                        break;
                }

                return strDefaultUnits;
            }
		}

		/// <summary>
		/// 100 l/ha × 0.10690663672759 ≈ 10.69 gal/acr.
		/// </summary>
		public static double LitresPerHectareToGallonsPerAcre(double Val)
		{
			return Val * 0.10690663672759;
		}

		public static double GallonsPerAcreToLitresPerHectare(double Val)
		{
			return Val / 0.10690663672759;
		}

		/// <summary>
		/// Stored values are litres per hectare, so the metric branch formats the input unchanged.
		/// </summary>
		public static void ToDisplayUnits(double InVal, out string OutVal, out string OutUnits)
		{
			OutUnits = VolumePerArea.Units;
			switch (OutUnits)
			{
				case VolumePerArea.GallonsPerAcre: OutVal = VolumePerArea.LitresPerHectareToGallonsPerAcre(InVal).ToString("F2"); break;
				case VolumePerArea.LitresPerHectare:
				default: OutVal = InVal.ToString("F2"); break;
			}
		}

		/// <summary>
		/// Returns l/ha. A gallons-per-acre string is divided by the same factor, so "10.69" comes
		/// back as about 100.
		/// </summary>
		public static double FromDisplayUnits(string Val)
		{
			double ret = 0;

			if (Double.TryParse(Val, out ret))
			{
				switch (VolumePerArea.Units)
				{
					case VolumePerArea.GallonsPerAcre: ret = VolumePerArea.GallonsPerAcreToLitresPerHectare(ret); break;
					case VolumePerArea.LitresPerHectare: break;
				}
			}
			else
			{
				Console.WriteLine("ERROR: FromDisplayUnits: Cannot parse volume/area string " + Val);
			}

			return ret;
		}
	}

	/// <summary>
	/// Weight per area class.  Converts between KG's per ha and Pounds per Acre. Does not convert from obsolete U.K. Hundredweight units.
	/// </summary>
	public class WeightPerArea
	{
		public const string PoundsPerAcre = "lb/acr";
		public const string KilogramsPerHectare = "kg/ha";

		WeightPerArea()
		{
		}

		public static string Units
		{
			get
			{
                string strUnits = string.Empty;

				if (AccountMgr.Instance.CurrentAccountSettings.metric_units) {
					strUnits = "Metric";
				} else {
					strUnits = "US";
				}

                string strDefaultUnits = "";

                switch (strUnits)
                {
                    case "Metric":
                        strDefaultUnits = WeightPerArea.KilogramsPerHectare;
                        break;
                    case "US":
                        strDefaultUnits = WeightPerArea.PoundsPerAcre;
                        break;
                    default:
                        break;
                }

                return strDefaultUnits;
            }
		}

		/// <summary>
		/// 100 kg/ha × 0.89217912255824 ≈ 89.22 lb/acr.
		/// </summary>
		public static double KgsPerHectareToPoundsPerAcre(double Val)
		{
			return Val * 0.89217912255824;
		}

		public static double PoundsPerAcreToKgsPerHectare(double Val)
		{
			return Val / 0.89217912255824;
		}

		/// <summary>
		/// Stored values are kg/ha, passed through unchanged in metric mode.
		/// </summary>
		public static void ToDisplayUnits(double InVal, out string OutVal, out string OutUnits)
		{
			OutUnits = WeightPerArea.Units;
			switch (OutUnits)
			{
				case WeightPerArea.PoundsPerAcre: OutVal = WeightPerArea.KgsPerHectareToPoundsPerAcre(InVal).ToString("F2"); break;
				case WeightPerArea.KilogramsPerHectare:
				default: OutVal = InVal.ToString("F2"); break;
			}
		}

		/// <summary>
		/// Unparsable text logs an error and returns 0. In kg/ha mode the parsed value is returned
		/// as is.
		/// </summary>
		public static double FromDisplayUnits(string Val)
		{
			double ret = 0;

			if (Double.TryParse(Val, out ret))
			{
				switch (WeightPerArea.Units)
				{
					case WeightPerArea.PoundsPerAcre: ret = WeightPerArea.PoundsPerAcreToKgsPerHectare(ret); break;
					case WeightPerArea.KilogramsPerHectare: break;
				}
			}
			else
			{
				Console.WriteLine("ERROR: FromDisplayUnits: Cannot parse weight/area string " + Val);
			}

			return ret;
		}
	}
}
