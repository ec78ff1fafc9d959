#region using
using System;
using System.Collections.Generic;
using System.Linq;
using BELMEZA.Scan.Communication;
#endregion


namespace BELMEZA.Scan.Common {
/// <summary>
///   Eindeutiger Schlüssel (Key) zur EIndentifizierung von Objekten
/// </summary>
public struct sIdOt : IEquatable<sIdOt>, IComparable<sIdOt> {
  public static sIdOt Empty = new sIdOt(objectT.None);

  public int id;
  public objectT ot;


  #region public properties Construktor
  /// <summary>
  ///   Eindeutiger Schlüssel (Key) zur EIndentifizierung von Objekten
  /// </summary>
  /// <param name="ot">
  ///   Kennung des Objektes
  /// </param>
  /// <returns>
  /// </returns>
  public sIdOt(objectT ot) {
    id = -1;
    this.ot = ot;
  }

  /// <summary>
  ///   Eindeutiger Schlüssel (Key) zur EIndentifizierung von Objekten
  /// </summary>
  /// <param name="id">
  ///   Id des Objektes
  /// </param>
  /// <param name="ot">
  ///   Kennung des Objektes
  /// </param>
  /// <returns>
  /// </returns>
  public sIdOt(int id, objectT ot) {
    this.id = id;
    this.ot = ot;
  }

  /// <summary>
  ///   Eindeutiger Schlüssel (Key) zur EIndentifizierung von Objekten
  /// </summary>
  /// <param name="id">
  ///   Id des Objektes
  /// </param>
  /// <param name="iOt">
  ///   Kennung des Objektes
  /// </param>
  /// <returns>
  /// </returns>
  public sIdOt(int id, int iOt) {
    this.id = id;
    ot = (objectT) iOt;
  }
  #endregion


  /// <summary>
  ///   ein sIdOt-Element aus einem String erzeugen
  /// </summary>
  /// <param name="sIdOtSerialized"></param>
  public sIdOt(string sIdOtSerialized) {
    // Reads the "id|ot" format written by toStringNumeric, so "42|7" gives id 42 and ot 7. A
    // missing '|', non-numeric text or a null string gives the empty key instead of throwing.
    try {
      var delimiterPos = sIdOtSerialized.IndexOf('|');
      id = int.Parse(sIdOtSerialized.Substring(0, delimiterPos));
      ot = (objectT) int.Parse(sIdOtSerialized.Substring(delimiterPos + 1));
    }
    catch {
      id = -1;
      ot = objectT.None;
    }
  }

  #region properties
  /// <summary>
  ///   iOt von und nach ot
  /// </summary>
  public int iOt {
    get => (int) ot;
    set => ot = (objectT) value;
  }


  /// <summary>
  ///   Trifft zu, wenn Feld 'ot' None ist oder wenn das Feld id -1 oder 0 enthält.
  /// </summary>
  public bool empty => (ot == objectT.None) || (id == -1) || (id == 0);


  public void setEmpty() {
    id = -1;
    ot = objectT.None;
  }
  #endregion


  #region public methods
  /// <summary>
  /// Array.Resize allocates a new array, so neither input array is changed. If idOts1 is null,
  /// idOts2 itself is returned, which may also be null.
  /// </summary>
  public static sIdOt[] mergeIdOtArray(sIdOt[] idOts1, sIdOt[] idOts2) {
    if (idOts1 == null) {
      return idOts2;
    }


    if (idOts2 != null) {
      var pos = idOts1.Length;
      Array.Resize(ref idOts1, idOts1.Length + idOts2.Length);
      Array.Copy(idOts2, 0, idOts1, pos, idOts2.Length);
    }

    return idOts1;
  }


  /// <summary>
  ///   Erzeugt ein Array mit Elementen vom Objekt-Type ot und Elementen aus ids
  /// </summary>
  /// <param name="ids"></param>
  /// <param name="ot"></param>
  /// <returns></returns>
  public static sIdOt[] createIdOtArray(IEnumerable<int> ids, objectT ot) {
    return ids.Select(id =>
                       new sIdOt(id, ot)
                     ).toArrayNull();
  }


  /// <summary>
  ///   Equals
  /// </summary>
  /// <param name="other">
  ///   Vergleichsobjekt
  /// </param>
  /// <returns>
  ///   Gleich ja/nein
  /// </returns>
  public override bool Equals(object other) {
    if (other is sIdOt val) {
      return this == val;
    }

    return false;
  }

  /// <summary>
  /// </summary>
  /// <returns>
  ///   Hashcode
  /// </returns>
  public override int GetHashCode() {
    // The hash uses only id, so keys that differ only in ot share a hash. Equality still compares
    // both fields.
    return id;
  }

  /// <summary>
  ///   Equal-Operator
  /// </summary>
  /// <param name="a"></param>
  /// <param name="b"></param>
  /// <returns></returns>
  public static bool operator ==(sIdOt a, sIdOt b) {
    return (a.id == b.id) && (a.ot == b.ot);
  }

  /// <summary>
  ///   Ungleich-Operator
  /// </summary>
  /// <param name="a"></param>
  /// <param name="b"></param>
  /// <returns></returns>
  public static bool operator !=(sIdOt a, sIdOt b) {
    return (a.id != b.id) || (a.ot != b.ot);
  }

  /// <summary>
  ///   Equals impl.
  /// </summary>
  /// <param name="other"></param>
  /// <returns></returns>
  public bool Equals(sIdOt other) {
    return (ot == other.ot) && (id == other.id);
  }

  /// <summary>
  ///   CompareTo impl.
  /// </summary>
  /// <param name="other"></param>
  /// <returns></returns>
  public int CompareTo(sIdOt other) {
    // ot vergleichen oder wenn gleich id vergleichen
    if (ot != other.ot) {
      // Keys sort by ot first and then by id.
      return ((int) ot).CompareTo((int) other.ot);
    }

    return id.CompareTo(other.id);
  }


  /// <summary>
  ///   Packt die Id (untere 32 Bit) und den objectT (obere 32 Bit) in einen long-Wert
  /// </summary>
  public long packedLong {
    get {
      if (empty) {
        return -1;
      }

      // The uint cast stops a negative id from filling the upper 32 bits. Example: id 5 with ot 3
      // gives 0x0000000300000005. Every empty key, including one with id 0, packs to -1.
      return ((long) iOt << 32) | (uint) id;
    }
  }

  public static sIdOt unpack(int iIdOt) {
    if (iIdOt != -1) {
      // This int form keeps id in the low 24 bits and ot in the high 8 bits, so 0x03000005 gives
      // id 5 and ot 3. The value -1 stands for Empty.
      return new sIdOt(iIdOt & 0x00FFFFFF, (int) ((uint) iIdOt >> 24));
    }

    return Empty;
  }

  public static sIdOt unpack(long lIdOt) {
    if (lIdOt != -1) {
      // This is the inverse of packedLong. Because -1 maps to Empty (id -1), an empty key with id
      // 0 does not come back with the same id.
      return new sIdOt((int) (lIdOt & 0xFFFFFFFF), (int) (lIdOt >> 32));
    }

    return Empty;
  }

  public override string ToString() {
    return $"{id} | {ot}";
  }

  /// <summary>
  /// This is the only form the string constructor and tryParse can read. ToString adds spaces and
  /// uses the enum name.
  /// </summary>
  public string toStringNumeric() {
    return $"{id}|{iOt}";
  }

  public static bool tryParse(string sIdOtSerialized, out sIdOt idOt) {
    try {
      var delimiterPos = sIdOtSerialized.IndexOf('|');
      idOt.id = int.Parse(sIdOtSerialized.Substring(0, delimiterPos));
      idOt.ot = (objectT) int.Parse(sIdOtSerialized.Substring(delimiterPos + 1));
      return true;
    }
    catch {
      idOt = Empty;
      return false;
    }
  }
  #endregion


  public static sIdOt FromBTSItem(BTSItem btsItem) {
    return new sIdOt(btsItem.id, (int) btsItem.ot);
  }

  public BTSItem ToBTSItem() {
    return new BTSItem(id, iOt);
  }
}
}
