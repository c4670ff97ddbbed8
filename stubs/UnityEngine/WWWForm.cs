// Stand-in for Unity's UnityEngine.WWWForm: fields encoded as application/x-www-form-urlencoded.
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0)
				body.Append('&');
			body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(body.ToString()); }
		}
	}
}
