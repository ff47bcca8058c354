/*
 * Stands in for anmar.SharpMimeTools.SharpMimeMessage (a MIME message reader). A real parser on
 * bytes: header lines (CRLF or LF, folded lines joined) up to the first empty line, then the body.
 * A multipart/* message (Content-Type with a boundary) is split at its "--boundary" lines into
 * parts, each a message of its own (headers, empty line, body); the preamble and epilogue are
 * dropped. Bodies are decoded per Content-Transfer-Encoding: base64, quoted-printable, or kept as
 * they are (7bit, 8bit, binary). Text is decoded with the charset parameter (UTF-8 by default).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace anmar.SharpMimeTools
{
	public class SharpMimeMessage
	{
		readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly List<SharpMimeMessage> parts = new List<SharpMimeMessage>();
		byte[] body;

		/// <summary>Reads the whole message from the stream's current position.</summary>
		public SharpMimeMessage(Stream message)
		{
			MemoryStream ms = new MemoryStream();
			message.CopyTo(ms);
			byte[] data = ms.ToArray();
			Parse(data, 0, data.Length);
		}

		SharpMimeMessage(byte[] data, int start, int end) { Parse(data, start, end); }

		/// <summary>The number of parts of a multipart message (0 for a single-part one).</summary>
		public int PartsCount { get { return parts.Count; } }

		public SharpMimeMessage GetPart(int index) { return parts[index]; }

		/// <summary>Writes the decoded body bytes.</summary>
		public void DumpBody(Stream stream)
		{
			byte[] decoded = Decoded();
			stream.Write(decoded, 0, decoded.Length);
		}

		/// <summary>The decoded body as text, in the part's charset.</summary>
		public string BodyDecoded
		{
			get
			{
				Encoding enc = Encoding.UTF8;
				string cs = Param(Header("Content-Type"), "charset");
				if (cs != null)
					try { enc = Encoding.GetEncoding(cs); } catch (ArgumentException) { }
				return enc.GetString(Decoded());
			}
		}

		string Header(string name) { string v; return headers.TryGetValue(name, out v) ? v : ""; }

		// A parameter (name=value or name="value") of a structured header such as Content-Type.
		static string Param(string header, string name)
		{
			foreach (string piece in header.Split(';'))
			{
				int eq = piece.IndexOf('=');
				if (eq > 0 && piece.Substring(0, eq).Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
					return piece.Substring(eq + 1).Trim().Trim('"');
			}
			return null;
		}

		void Parse(byte[] data, int start, int end)
		{
			int pos = start;
			string last = null;
			while (pos < end)
			{
				int eol = IndexOf(data, (byte)'\n', pos, end);
				int next = eol < 0 ? end : eol + 1;
				int lineEnd = eol < 0 ? end : (eol > pos && data[eol - 1] == '\r' ? eol - 1 : eol);
				string line = Encoding.UTF8.GetString(data, pos, lineEnd - pos);
				pos = next;
				if (line.Length == 0)
					break;
				if ((line[0] == ' ' || line[0] == '\t') && last != null)
					headers[last] += " " + line.Trim();
				else
				{
					int colon = line.IndexOf(':');
					if (colon <= 0)
						continue;
					last = line.Substring(0, colon).Trim();
					headers[last] = line.Substring(colon + 1).Trim();
				}
			}
			body = new byte[end - pos];
			Array.Copy(data, pos, body, 0, body.Length);

			string type = Header("Content-Type");
			string boundary = Param(type, "boundary");
			if (!type.TrimStart().StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(boundary))
				return;
			// Delimiter lines start with "--boundary" at a line start; the line break before one
			// belongs to it, so it is left out of the part before.
			byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
			int partStart = -1;
			for (int i = pos; i + delim.Length <= end; i++)
			{
				if ((i != pos && data[i - 1] != '\n') || !Matches(data, i, delim))
					continue;
				if (partStart >= 0)
				{
					int partEnd = i - 1;
					if (partEnd > partStart && data[partEnd - 1] == '\r') partEnd--;
					parts.Add(new SharpMimeMessage(data, partStart, Math.Max(partStart, partEnd)));
				}
				int after = i + delim.Length;
				if (after + 1 < end && data[after] == '-' && data[after + 1] == '-')
					break;
				int eol = IndexOf(data, (byte)'\n', after, end);
				if (eol < 0)
					break;
				partStart = eol + 1;
				i = eol;
			}
		}

		byte[] Decoded()
		{
			string enc = Header("Content-Transfer-Encoding").Trim().ToLowerInvariant();
			if (enc == "base64")
			{
				StringBuilder sb = new StringBuilder();
				foreach (byte b in body)
					if (!char.IsWhiteSpace((char)b)) sb.Append((char)b);
				return Convert.FromBase64String(sb.ToString());
			}
			if (enc == "quoted-printable")
			{
				MemoryStream ms = new MemoryStream();
				for (int i = 0; i < body.Length; i++)
				{
					if (body[i] != '=') { ms.WriteByte(body[i]); continue; }
					if (i + 1 < body.Length && body[i + 1] == '\n') { i++; continue; }
					if (i + 2 < body.Length && body[i + 1] == '\r' && body[i + 2] == '\n') { i += 2; continue; }
					int hi = i + 2 < body.Length ? Hex(body[i + 1]) : -1, lo = hi >= 0 ? Hex(body[i + 2]) : -1;
					if (lo < 0) { ms.WriteByte(body[i]); continue; }
					ms.WriteByte((byte)(hi * 16 + lo));
					i += 2;
				}
				return ms.ToArray();
			}
			return (byte[])body.Clone();
		}

		static int Hex(byte b)
		{
			if (b >= '0' && b <= '9') return b - '0';
			if (b >= 'A' && b <= 'F') return b - 'A' + 10;
			if (b >= 'a' && b <= 'f') return b - 'a' + 10;
			return -1;
		}

		static int IndexOf(byte[] data, byte b, int from, int end)
		{
			int i = Array.IndexOf(data, b, from, end - from);
			return i;
		}

		static bool Matches(byte[] data, int at, byte[] pattern)
		{
			for (int j = 0; j < pattern.Length; j++)
				if (data[at + j] != pattern[j]) return false;
			return true;
		}
	}
}
