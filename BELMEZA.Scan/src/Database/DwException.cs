using System;

namespace BELMEZA.Scan.Database
{
	/// <summary>
	/// An error meant for the user: its severity gives the dialog title.
	/// </summary>
	public class DwException : Exception
	{
		public enum SeverityT
		{
			Info,
			Warning,
			Error
		}

		public SeverityT Severity { get; }

		public DwException(string msg, SeverityT severity) : this(msg, severity, null, null)
		{
		}

		public DwException(string msg, SeverityT severity, string title, Exception innerException) : base(msg, innerException)
		{
			Severity = severity;
			Title = title ?? (severity == SeverityT.Error ? rscMessages.Error : severity == SeverityT.Warning ? rscMessages.Warning : null);
		}

		public string Title { get; }
	}
}
