/*
 * Stands in for FormUpload (a helper that posts a multipart/form-data form with HttpWebRequest).
 * CreateMultipartFormDataPostRequest writes the whole body (a FileParameter value becomes a file
 * part with its file name and content type, any other value a plain field holding its ToString(),
 * text in UTF-8), then starts the response with BeginGetResponse and returns the request: callers
 * poll HaveResponse and then call GetResponse(), which under Mono returns the response already
 * received. When no server can be reached, HaveResponse stays false and the caller's wait times out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

public static class FormUpload
{
	public class FileParameter
	{
		public byte[] File { get; set; }
		public string FileName { get; set; }
		public string ContentType { get; set; }
		public FileParameter(byte[] file, string filename, string contenttype)
		{
			File = file;
			FileName = filename;
			ContentType = contenttype;
		}
	}

	public static HttpWebRequest CreateMultipartFormDataPostRequest(string postUrl, string userAgent, Dictionary<string, object> postParameters)
	{
		string boundary = "----------" + Guid.NewGuid().ToString("N");
		byte[] body = GetMultipartFormData(postParameters, boundary);

		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(postUrl);
		request.Method = "POST";
		request.ContentType = "multipart/form-data; boundary=" + boundary;
		request.UserAgent = userAgent;
		request.ContentLength = body.Length;
		try
		{
			using (Stream requestStream = request.GetRequestStream())
				requestStream.Write(body, 0, body.Length);
			request.BeginGetResponse(null, null);
		}
		catch (WebException) { }   // no server: HaveResponse stays false, so the caller's wait times out
		return request;
	}

	static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
	{
		MemoryStream form = new MemoryStream();
		Encoding utf8 = new UTF8Encoding(false);
		Action<string> write = s => { byte[] b = utf8.GetBytes(s); form.Write(b, 0, b.Length); };
		foreach (KeyValuePair<string, object> param in postParameters)
		{
			FileParameter file = param.Value as FileParameter;
			if (file != null)
			{
				write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + param.Key + "\"; filename=\""
					+ (file.FileName ?? param.Key) + "\"\r\nContent-Type: " + (file.ContentType ?? "application/octet-stream") + "\r\n\r\n");
				form.Write(file.File, 0, file.File.Length);
			}
			else
				write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + param.Key + "\"\r\n\r\n" + param.Value);
			write("\r\n");
		}
		write("--" + boundary + "--\r\n");
		return form.ToArray();
	}
}
