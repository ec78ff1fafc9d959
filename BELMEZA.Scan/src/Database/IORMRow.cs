namespace BELMEZA.Scan
{
	/// <summary>
	/// Marks a class whose instances are rows of a local table.
	/// </summary>
	public interface IORMRow
	{
	}
}
