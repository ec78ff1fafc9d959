#region using

#endregion


// ReSharper disable once CheckNamespace
namespace BELMEZA.Scan {
/// <summary>
/// Supplies an identifier for the device the app runs on.
/// </summary>
public interface IDwSecurity {
  string DeviceId { get; }
}
}
