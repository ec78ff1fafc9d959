/*
 * A project record that is stored in SQLite and serialized by data contract, filled from a
 * BTSProject received from the server, with read-only properties for display. An Id of -1 marks a
 * project that was never filled.
 */
using BELMEZA.Scan.Communication;
using SQLite;
using System;
using System.IO;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Models
{
  [Serializable()]
  [DataContract()]
  public class Project : IORMRow, IComparable<Project>
  {
    [DataMember()]
    [MaxLength(50), Collation("NOCASE")]
    public string Code { get; set; }
    [DataMember()]
    [MaxLength(50), Collation("NOCASE")]
    public string Name { get; set; }
    [DataMember()]
    public int Id { get; set; } = -1;
    [DataMember()]
    [MaxLength(50), Collation("NOCASE")]
    public string ProjectStatusName { get; set; }
    [DataMember()]
    [MaxLength(50), Collation("NOCASE")]
    public string ProjectTypeName { get; set; }
    [DataMember()]
    public byte[] Logo { get; set; }
    /// <summary>
    /// Neither date range is stored in the table, and without DataMember neither is serialized;
    /// only fill sets them.
    /// </summary>
    [Ignore]
    public sDateRange DtPick { get; set; } = sDateRange.Empty;
    [Ignore]
    public sDateRange DtRuntime { get; set; } = sDateRange.Empty;
    [DataMember()]
    public int CntTransport { get; set; }
    [DataMember()]
    public int CntColli { get; set; }
    [DataMember()]
    public int CntPackage { get; set; }

    public Project()
    { }

    /// <summary>
    /// Only this constructor sets Id, so calling fill on an existing project refreshes its fields
    /// while keeping its identity.
    /// </summary>
    public Project(BTSProject btsProject)
    {
      Id = btsProject.projectId;
      fill(btsProject);
    }

    public void fill(BTSProject btsProject)
    {
      Code = btsProject.projectCode;
      Name = btsProject.projectName;
      ProjectStatusName = btsProject.projectStatusName;
      ProjectTypeName = btsProject.projectTypeName;
      Logo = btsProject.logo;
      DtPick = sDateRange.FromBTSDateRange(btsProject.dtPick);
      DtRuntime = sDateRange.FromBTSDateRange(btsProject.dtRuntime);
      CntTransport = btsProject.cntTransport;
      CntColli = btsProject.cntColli;
      CntPackage = btsProject.cntPackage;
    }

    public bool IsValid() => Id != -1;
    public bool Valid => IsValid();

    public bool HasLogo => Logo != null;

    public ImageSource LogoImage
    {
      get
      {
        if (Logo != null)
        {
          // The factory builds a new stream over the bytes on each call, so the image source can
          // be loaded more than once.
          return ImageSource.FromStream(() => new MemoryStream(Logo));
        }
        return null;
      }
    }

    public bool HasDtPick => !DtPick.isEmpty;
    public bool HasDtRuntime => !DtRuntime.isEmpty;
    public bool HasProjectStatus => ProjectStatusName != null;
    public bool HasProjectType => ProjectTypeName != null;

    public string SDtPick => DtPick.ToString("d");
    public string SDtRuntime => DtRuntime.ToString("d");
    /// <summary>
    /// For example, 3 transports, 12 colli and 40 packages give "T: 3   C: 12   P: 40".
    /// </summary>
    public string SCnt => $"T: {CntTransport}   C: {CntColli}   P: {CntPackage}";

    /// <summary>
    /// Compares by Code, ignoring case; a null other throws NullReferenceException.
    /// </summary>
    public int CompareTo(Project other) => string.Compare(Code, other.Code, true);
  }
}
