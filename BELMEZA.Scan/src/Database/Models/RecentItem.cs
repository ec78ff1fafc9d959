/*
 * A SQLite record holding the last used object for each item type as JSON. Its primary key is the
 * integer form of ItemTypeT, so each type has at most one row.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;

namespace BELMEZA.Scan.Database.Models
{
	[Table("RecentItem")]
	public class RecentItem
	{
		public string Json { get; set; }

		[Ignore]
		public ItemTypeT ItemType
		{
			get => (ItemTypeT)ItemTypeId;
			set => ItemTypeId = (int)value;
		}

		[PrimaryKey]
		public int ItemTypeId { get; set; } = -1;


		#region Internal

		/// <summary>
		/// When writing, nulls and default values are left out; when reading, defaults are filled
		/// back in. The same settings are used when the JSON is read back.
		/// </summary>
		internal static JsonSerializerSettings JsonSettings { get; } = new JsonSerializerSettings()
		{
			NullValueHandling = NullValueHandling.Ignore,
			DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
		};

		public RecentItem()
		{
			ItemType = ItemTypeT.None;
		}

		public RecentItem(ItemTypeT itemType, object item)
		{
			this.ItemType = itemType;
			this.Json = item == null ? null : JsonConvert.SerializeObject(item, JsonSettings);
		}

		#endregion
	}
}
