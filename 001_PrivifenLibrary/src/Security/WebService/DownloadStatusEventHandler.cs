using System.Web.Services;
using System.Windows;

namespace Privifen.Library.Security.WebService
{
	/// <summary>
	/// Handler signature for download status notifications raised by sender.
	/// </summary>
	public delegate void DownloadStatusEventHandler(object sender, DownloadStatusEventArgs e);
}
