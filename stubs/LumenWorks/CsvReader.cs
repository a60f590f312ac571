// Stand-in for the LumenWorks CSV reader: comma-separated records from a TextReader, with quoted
// fields ("a,b"), doubled quotes inside them ("say ""hi""") and line breaks inside quotes. Empty
// lines are skipped. With hasHeaders the first record gives the field headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
	public class CsvReader : IDisposable
	{
		readonly TextReader _reader;
		readonly bool _hasHeaders;
		string[] _headers;
		string[] _record;

		public CsvReader(TextReader reader, bool hasHeaders)
		{
			_reader = reader;
			_hasHeaders = hasHeaders;
		}

		public int FieldCount { get { ReadHeaders(); return (_headers ?? _record ?? new string[0]).Length; } }

		public string[] GetFieldHeaders()
		{
			ReadHeaders();
			return _headers ?? new string[0];
		}

		public bool ReadNextRecord()
		{
			ReadHeaders();
			_record = ReadRecord();
			return _record != null;
		}

		public string this[int field] { get { return _record[field]; } }

		public void Dispose()
		{
			_reader.Dispose();
		}

		void ReadHeaders()
		{
			if (_hasHeaders && _headers == null) _headers = ReadRecord() ?? new string[0];
		}

		string[] ReadRecord()
		{
			int c = _reader.Read();
			while (c == '\r' || c == '\n') c = _reader.Read();
			if (c == -1) return null;
			var fields = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			for (; ; c = _reader.Read())
			{
				if (quoted)
				{
					if (c == -1) break;
					if (c != '"') field.Append((char)c);
					else if (_reader.Peek() == '"') field.Append((char)_reader.Read());
					else quoted = false;
				}
				else if (c == '"' && field.Length == 0) quoted = true;
				else if (c == ',') { fields.Add(field.ToString()); field.Clear(); }
				else if (c == '\r' || c == '\n' || c == -1)
				{
					if (c == '\r' && _reader.Peek() == '\n') _reader.Read();
					break;
				}
				else field.Append((char)c);
			}
			fields.Add(field.ToString());
			return fields.ToArray();
		}
	}
}
