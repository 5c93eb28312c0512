// Stand-in for CSV_reader.Csv (a CSV reader library): reads delimited text record by record,
// and a cached form of it that keeps the records so they can be read more than once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text;

namespace CSV_reader.Csv
{
	/// <summary>
	/// Reads one record (a row of fields) at a time. A field may be quoted; inside quotes the
	/// delimiter and line breaks are part of the field and "" stands for one quote. Empty lines
	/// are skipped. When hasHeaders is set the first record is the header and is not returned.
	/// Text holding a NUL character was read in the wrong encoding (UTF-16 read as UTF-8, say);
	/// the reader then throws MissingManifestResourceException, which its callers (DataViewer)
	/// take as the sign to read the file again in the next encoding.
	/// </summary>
	public class CsvReader : IEnumerable<string[]>, IDisposable
	{
		private TextReader _reader;
		private bool _hasHeaders;
		private char _delimiter;
		private bool _headerRead;

		public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
		{
			_reader = reader;
			_hasHeaders = hasHeaders;
			_delimiter = delimiter;
		}

		/// <summary>
		/// Returns the next record, or null at the end of the text.
		/// </summary>
		protected string[] ReadRecord()
		{
			if (_hasHeaders && !_headerRead)
			{
				_headerRead = true;
				if (ParseRecord() == null)
					return null;
			}
			return ParseRecord();
		}

		private string[] ParseRecord()
		{
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			bool any = false;
			int c;
			while ((c = _reader.Read()) != -1)
			{
				char ch = (char)c;
				if (ch == '\0')
					throw new MissingManifestResourceException("The text holds a NUL character: it is not in the encoding it is read with.");
				if (quoted)
				{
					if (ch == '"')
					{
						if (_reader.Peek() == '"')
						{
							_reader.Read();
							field.Append('"');
						}
						else
							quoted = false;
					}
					else
						field.Append(ch);
					continue;
				}
				if (ch == '\r' || ch == '\n')
				{
					if (ch == '\r' && _reader.Peek() == '\n')
						_reader.Read();
					if (!any)
						continue;	// empty line
					fields.Add(field.ToString());
					return fields.ToArray();
				}
				any = true;
				if (ch == '"' && field.Length == 0)
					quoted = true;
				else if (ch == _delimiter)
				{
					fields.Add(field.ToString());
					field.Length = 0;
				}
				else
					field.Append(ch);
			}
			if (quoted)
				throw new InvalidDataException("The text ends inside a quoted field.");
			if (!any)
				return null;
			fields.Add(field.ToString());
			return fields.ToArray();
		}

		public virtual IEnumerator<string[]> GetEnumerator()
		{
			string[] record;
			while ((record = ReadRecord()) != null)
				yield return record;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
			if (_reader != null)
			{
				_reader.Dispose();
				_reader = null;
			}
		}
	}

	/// <summary>
	/// A CsvReader that keeps every record it has read, so the records can be enumerated again.
	/// </summary>
	public class CachedCsvReader : CsvReader
	{
		private List<string[]> _records = new List<string[]>();
		private bool _complete;

		public CachedCsvReader(TextReader reader, bool hasHeaders, char delimiter)
			: base(reader, hasHeaders, delimiter)
		{
		}

		public override IEnumerator<string[]> GetEnumerator()
		{
			if (!_complete)
			{
				string[] record;
				while ((record = ReadRecord()) != null)
					_records.Add(record);
				_complete = true;
			}
			return _records.GetEnumerator();
		}
	}
}
