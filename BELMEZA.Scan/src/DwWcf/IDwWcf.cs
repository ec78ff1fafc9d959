/*
 * Declares a remote server session client: credential handling, logon and project-connection tests
 * that return strings, encrypt and decrypt, generic requests keyed by a BTSCommand, file download
 * and logo upload, and scan-profile setup.
 */
using System.Threading.Tasks;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Common;
using FreshMvvm;

namespace BELMEZA.Scan.DwWcf
{
  public interface IDwWcf
  {
    void closeConnection();
    string SessionToken { get; }
    string whoIs { get; }
    Task<bool> getCredentials(FreshBasePageModel pageModel);
    void resetCredentials();
    Task<bool> tryConnect(string userName, string password);
    Task<string> testLogon(bool useHttps, bool skipCertificateCheck, string serverName, string userName, string password);
    Task<string> testConnectDwProject(bool useHttps, bool skipCertificateCheck, string serverName);
    string encrypt(string pw);
    string decrypt(string pw);
    Task<string> GetError();
    /// <summary>
    /// AppDataRequest and AppDataRequest2 take the same arguments and constrain the result to
    /// BTSBase, so the caller picks the response type.
    /// </summary>
    Task<TResult> AppDataRequest<TResult>(BTSCommand command, BTSBase btsInfo) where TResult : BTSBase;
    Task<TResult> AppDataRequest2<TResult>(BTSCommand command, BTSBase btsInfo) where TResult : BTSBase;
    Task<bool> downloadFile(string filePath, string urlExpanded);
    Task<bool> uploadLogoFile(string filePath, sIdOt item);
    Task<bool> setScanProfile();
    void resetScanProfile();
  }
}
