/*
 * Keeps a start and an end date, where MinValue at the start and MaxValue or MinValue at the end
 * mean an open side. It converts to and from the nullable server range, formats the range for
 * display, and stores it relative to today. The try setters refuse a value that would put the
 * start after the end. Deserializing leaves the range unchanged when the text is not two whole
 * numbers.
 */
using System;
using System.Globalization;
using BELMEZA.Scan.Communication;

namespace BELMEZA.Scan
{
	/// <summary>
	/// A date range on the scanner side of BTSDateRange. Empty is unbounded (MinValue to MaxValue);
	/// filters keep it relative to today as "startDays|endDays", e.g. "-7|31".
	/// </summary>
	public struct sDateRange
	{
		public DateTime dtStart;
		public DateTime dtEnd;

		public static readonly sDateRange Empty = new sDateRange { dtStart = DateTime.MinValue, dtEnd = DateTime.MaxValue };

		/// <summary>
		/// A default struct has both dates at MinValue, so it counts as empty too.
		/// </summary>
		public bool isEmpty => dtStart == DateTime.MinValue && (dtEnd == DateTime.MaxValue || dtEnd == DateTime.MinValue);

		public static sDateRange FromBTSDateRange(BTSDateRange? range)
		{
			return range.HasValue ? new sDateRange { dtStart = range.Value.dtStart, dtEnd = range.Value.dtEnd } : Empty;
		}

		public BTSDateRange? ToBTSDateRangeNullable()
		{
			return isEmpty ? (BTSDateRange?)null : new BTSDateRange(dtStart, dtEnd);
		}

		public string ToString(string format)
		{
			if (isEmpty)
				return string.Empty;
			var start = dtStart == DateTime.MinValue ? "" : dtStart.ToString(format);
			var end = dtEnd == DateTime.MaxValue || dtEnd == DateTime.MinValue ? "" : dtEnd.ToString(format);
			// Both sides formatting to the same text give that text once; with format "dd.MM." an
			// open end gives "05.03. - " and an open start gives " - 31.03.".
			return start == end ? start : $"{start} - {end}";
		}

		public bool trySetDtStart(DateTime dt)
		{
			// Equal dates are allowed; only a start strictly after the end is refused.
			if (dt > dtEnd)
				return false;
			dtStart = dt;
			return true;
		}

		public bool trySetDtEnd(DateTime dt)
		{
			if (dt < dtStart)
				return false;
			dtEnd = dt;
			return true;
		}

		public string serializeRelativeRange()
		{
			// Date drops the time of day on both sides before subtracting, so 23:59 yesterday
			// still counts as -1.
			return $"{(int)(dtStart.Date - DateTime.Today).TotalDays}|{(int)(dtEnd.Date - DateTime.Today).TotalDays}";
		}

		public void deSerializeRelativeRange(string relativeRange)
		{
			var parts = (relativeRange ?? "").Split('|');
			if (parts.Length == 2
				&& int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var startDays)
				&& int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var endDays))
			{
				dtStart = DateTime.Today.AddDays(startDays);
				dtEnd = DateTime.Today.AddDays(endDays);
			}
		}
	}
}
