using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BELMEZA.Scan.Common {
// Für temporäre Trennung von Ids
public class cIdList {
  public static string list(IEnumerable<int> numbers, string startList = "") {
    return list(startList, numbers);
  }
  /// <summary>
  /// Only consecutive duplicate ids are skipped, so [3,3,5,3] gives "3,5,3". cntMax caps how many
  /// ids are written. Empty numbers or cntMax 0 return startList unchanged, even when it is null.
  /// </summary>
  public static string list(string startList, IEnumerable<int> numbers,
                            int cntMax = int.MaxValue) {
    if (!numbers.Any() || cntMax == 0) {
      return startList;
    }

    if (startList == null) {
      startList = "";
    }

    var str = new StringBuilder(startList, startList.Length + 100);

    // sorgt dafür dass die erste Zahl immer ausgegeben wird
    var lastId = numbers.First() == -1 ? 0 : -1;

    // die Id-Liste durchgehen
    int cnt = 0;

    foreach (var id in numbers) {
      // Id nur anhängen, wenn sie nicht die selbe wie die zuletzt angehängte ist (doppelte Ids)
      if (id != lastId) {
        lastId = id;

        // das Id ausgeben, trennen mit ","
        str.AppendFormat(",{0}", lastId);

        if (++cnt >= cntMax) {
          break;
        }
      }
    }

    // am Anfang hatten wir ein Komma -> das muss weg
    if ((str.Length > 0) && (startList.Length == 0)) {
      // Every id is written with a leading comma. With an empty startList the first comma is
      // dropped; otherwise the ids follow startList, as in "1,2" plus [3] giving "1,2,3".
      return str.ToString(1, str.Length - 1);
    }

    return str.ToString();
  }

}
}
