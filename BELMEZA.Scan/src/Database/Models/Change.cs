/*
 * SQLite row models for a change log. Each ChangeLog row records one change by its numeric type,
 * and ChangeBase is the base for rows linked to a log entry through an indexed ChangeLogId and a
 * ProjectId.
 */
using System;

using System.Runtime.Serialization;

using SQLite;
using SQLiteNetExtensions.Attributes;

namespace BELMEZA.Scan.Database.Models
{
	public abstract class ChangeBase : IORMRow, ISqLiteItem
	{
		/// <summary>
		/// Static, so every subclass of ChangeBase shares this one value. It is written only
		/// through the explicit ISqLiteItem setter.
		/// </summary>
		static int _autoValue = -1;

		[PrimaryKey, AutoIncrement, DataMember]
		public int Id { get; set; }

		[Ignore]
		int ISqLiteItem.autoValue { set => _autoValue = value; }


		[Indexed, DataMember]
		public int ChangeLogId { get; set; }


		[DataMember]
		public int ProjectId { get; set; }

		public ChangeBase() { }

		public ChangeBase(int changeLogId)
		{
			ChangeLogId = changeLogId;
		}
	}

	[Serializable, Table("ChangeLog"), DataContract]
	public class ChangeLog : IORMRow, ISqLiteItem
	{
		public enum ChangeT
		{
			/// <summary>
			/// Numbering starts at 1, so a stored ChangeType of 0 matches no member.
			/// </summary>
			CreateCollo = 1,
			CreateLeasePackage,
			AssignLeasePackage,
			Pack,
			CreateBlackBoxPackage
		}

		static int _autoValue = -1;

		[PrimaryKey, AutoIncrement, DataMember]
		public int Id { get; set; }

		[Ignore]
		int ISqLiteItem.autoValue { set => _autoValue = value; }

		[DataMember]
		public int ChangeType { get; set; }

		public ChangeLog() { }
	}

}
