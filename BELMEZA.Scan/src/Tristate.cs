/*
 * Three-valued signed-byte flag; False and True alias No and Yes.
 */
#region using



#endregion


// ReSharper disable once CheckNamespace
namespace BELMEZA.Scan {
public enum Tristate : sbyte {
  No = 0,
  /// <summary>
  /// Yes is -1, while DontCare takes 1.
  /// </summary>
  Yes = -1,
  DontCare = 1,


  //--------------------------
  False = No,
  True = Yes
}
}
