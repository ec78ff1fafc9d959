/*
 * Maps one collo to a row of the Collo SQLite table, created either from a server BTSColli record
 * or with a locally assigned negative id. RowState marks the row as Added or Modified for the
 * database layer. The Ignore-marked computed properties are not stored; they format the count of
 * packages on the collo and its inside and outside sizes for display. CompareTo orders colli by
 * Sequence, then by Code.
 */
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using SQLite;
using System;
using System.Runtime.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Models
{
	[Serializable]
	[DataContract]
	[Table("Collo")]
	public class Collo : IORMRow, IComparable<Collo>, ISqLiteItem
	{
		[PrimaryKey]
		[DataMember]
		public int Id { get; set; }
		/// <summary>
		/// Lets code that works through ISqLiteItem overwrite the shared static counter, so the
		/// next durable instance continues from the value that was set.
		/// </summary>
		[Ignore]
		int ISqLiteItem.autoValue { set => _autoValue = value; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		[Indexed]
		[DataMember]
		public string Code { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		[DataMember]
		public string ColloName { get; set; }
		public int Sequence { get; set; }
		public double WInside { get; set; }
		public double HInside { get; set; }
		public double LInside { get; set; }
		public double WOutside { get; set; }
		public double HOutside { get; set; }
		public double LOutside { get; set; }
		[NotNull]
		[DataMember]
		public int ProjectId { get; set; }
		[Ignore]
		public DataRowState RowState { get; set; } = DataRowState.Unchanged;

		private static int _autoValue = -1;

		public Collo()
		{

		}

		/// <summary>
		/// Each call decrements the shared counter before using it. Starting from the initial -1,
		/// the first local collo gets -2 and the next gets -3, so local ids stay below zero.
		/// </summary>
		public Collo(bool durable)
		{
			Id = --_autoValue;
			RowState = DataRowState.Added;
		}

		/// <summary>
		/// fill sets RowState to Modified, so the Added assignment must come after it for a collo
		/// received from the server to count as new.
		/// </summary>
		public Collo(BTSColli btsCollo)
		{
			Id = btsCollo.colliId;
			fill(btsCollo);
			RowState = DataRowState.Added;
		}

		public void fill(BTSColli btsCollo)
		{
			Code = btsCollo.code;
			ColloName = btsCollo.name;
			ProjectId = btsCollo.projectId;
			Sequence = btsCollo.sequence;
			WInside = btsCollo.wInside;
			HInside = btsCollo.hInside;
			LInside = btsCollo.lInside;
			WOutside = btsCollo.wOutside;
			HOutside = btsCollo.hOutside;
			LOutside = btsCollo.lOutside;
			RowState = DataRowState.Modified;
		}

		[Ignore]
		public bool Valid => Id != 0;

		/// <summary>
		/// Counts the LeasePackage rows whose ColloId equals this Id, blocking on the async query
		/// through Result. An invalid collo with Id 0 shows an empty string.
		/// </summary>
		[Ignore]
		public string SCnt => Valid ? FreshIOC.Container.Resolve<IPickingDb>().conn.Table<LeasePackage>().CountAsync(lp => lp.ColloId == Id).Result.ToString() : "";

		/// <summary>
		/// Empty unless the collo is valid and at least one inside dimension is positive; for
		/// example, sizes 0, 0 and 40 still format all three values.
		/// </summary>
		[Ignore]
		public string SSizeInside => (Valid && ((WInside > 0) || (HInside > 0) || (LInside > 0))) ? string.Format(rscMessages.size_BHT, WInside, HInside, LInside) : "";

		[Ignore]
		public string SSizeOutside => (Valid && ((WOutside > 0) || (HOutside > 0) || (LOutside > 0))) ? string.Format(rscMessages.size_BHT, WOutside, HOutside, LOutside) : "";
				
		/// <summary>
		/// A lower Sequence sorts first. On an equal Sequence, Code decides, compared without case
		/// under the current culture.
		/// </summary>
		public int CompareTo(Collo other)
		{
			if (Sequence < other.Sequence)
				return -1;
			else if (Sequence > other.Sequence)
				return 1;
			else
				return string.Compare(Code, other.Code, StringComparison.CurrentCultureIgnoreCase);
		}
	}

}
