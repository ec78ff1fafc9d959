/*
 * Enumerates two trigger kinds: HARD, value 0, and SOFT, value 1.
 */
namespace BELMEZA.Scan.Models
{
  public enum TriggerType { HARD, SOFT }
}
