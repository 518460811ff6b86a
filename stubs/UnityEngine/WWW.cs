// Stand-in for Unity 4's WWW, not Unity's: an HTTP GET through HttpClient, its body decoded as UTF-8
// with a leading byte-order mark kept as '\uFEFF', as Unity's WWW keeps it.
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> download;

		public WWW(string url) => download = http.GetByteArrayAsync(url);

		public bool isDone => download.IsCompleted;
		public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;
		public string text => download.IsCompletedSuccessfully ? Encoding.UTF8.GetString(download.Result) : "";
		public static string EscapeURL(string s) => System.Uri.EscapeDataString(s);
	}
}
