#region using
using System.Collections.Generic;
using System.Threading.Tasks;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.LoadControl.Models;
#endregion


// ReSharper disable once CheckNamespace
namespace BELMEZA.Scan {
/// <summary>
/// Stores transports and their transport items. GetTransport can look a transport up by id or by
/// code.
/// </summary>
public interface ITransportDb : IDbBase {
  Task CreateTransport(Transport transport);
  Task<List<Transport>> GetAllTransports();
  Task<Transport> GetTransport(int id);
  Task<Transport> GetTransport(string code);
  Task<int> UpdateTransport(Transport transport);
  Task<int> DeleteTransport(Transport transport);
  Task DeleteTransports(IEnumerable<Transport> transports, System.Func<Transport, bool> predicate = null);

  Task<int> DeleteTransportAll(System.Func<Transport, bool> predicate = null);

  /// <summary>
  ///   Updated eine existierende TransportItem-Struktur in der Datenbasis
  /// </summary>
  /// <param name="transportItem"></param>
  /// <returns></returns>
  Task<int> UpdateTransportItem(TransportItem transportItem);

  /// <summary>
  ///   Löscht ein TransportItem in der Datenbasis
  /// </summary>
  /// <param name="transportItem"></param>
  /// <returns></returns>
  Task<int> DeleteTransportItem(TransportItem transportItem);

  /// <summary>
  ///   Löscht mehrere TransportItems in der Datenbasis
  /// </summary>
  /// <param name="transportItems"></param>
  /// <param name="predicate"></param>
  /// <returns></returns>
  Task DeleteTransportItems(IEnumerable<TransportItem> transportItems, System.Func<TransportItem, bool> predicate = null);

  Task<int> DeleteTransportItemsAll(Transport transport, System.Func<TransportItem, bool> predicate = null);

  /// <summary>
  /// Takes the added or modified items and the deleted items as separate lists, so one call carries
  /// both writes and deletes for the given transport.
  /// </summary>
  Task<int> SaveTransportItems(Transport transport, List<TransportItem> addedOrModifiedTransportItems,
                               List<TransportItem> deletedTransportItems);
}
}
