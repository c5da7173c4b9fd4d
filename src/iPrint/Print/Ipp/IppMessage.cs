using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace iPrint.Print.Ipp
{
    /// <summary>
    /// The IPP/2.0 binary encoding (RFC 8010) of the requests this client sends and of the answers
    /// it reads: attribute groups of tag, name and value, closed by the end-of-attributes tag.
    /// </summary>
    internal class IppMessage
    {
        internal const byte TagOperation = 0x01;
        internal const byte TagJob = 0x02;
        internal const byte TagEnd = 0x03;
        internal const byte TagInteger = 0x21;
        internal const byte TagBoolean = 0x22;
        internal const byte TagEnum = 0x23;
        internal const byte TagName = 0x42;
        internal const byte TagKeyword = 0x44;
        internal const byte TagUri = 0x45;
        internal const byte TagCharset = 0x47;
        internal const byte TagLanguage = 0x48;
        internal const byte TagMimeType = 0x49;

        internal const short OperationPrintJob = 0x0002;
        internal const short OperationGetPrinterAttributes = 0x000B;

        private static int lastRequestId;
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        /// <summary>
        /// The status code of a decoded answer; below 0x0100 is a success.
        /// </summary>
        internal int StatusCode { get; private set; }

        /// <summary>
        /// The decoded attributes of every group, by name: integers and enums as int, booleans as
        /// bool, everything else as a UTF-8 string.
        /// </summary>
        internal Dictionary<string, List<object>> Attributes { get; private set; }

        internal bool IsSuccess
        {
            get { return StatusCode < 0x0100; }
        }

        /// <summary>
        /// Starts a request with the operation attributes every request begins with.
        /// </summary>
        internal IppMessage(short operation, string printerUri)
        {
            writer = new BinaryWriter(stream);
            writer.Write(new byte[] { 2, 0 });
            WriteInt16(operation);
            WriteInt32(System.Threading.Interlocked.Increment(ref lastRequestId));
            writer.Write(TagOperation);
            Add(TagCharset, "attributes-charset", "utf-8");
            Add(TagLanguage, "attributes-natural-language", "en");
            Add(TagUri, "printer-uri", printerUri);
        }

        private IppMessage()
        {
            Attributes = new Dictionary<string, List<object>>();
        }

        internal void BeginGroup(byte groupTag)
        {
            writer.Write(groupTag);
        }

        /// <summary>
        /// Adds an attribute; more than one value makes a 1setOf, each further value nameless.
        /// </summary>
        internal void Add(byte valueTag, string name, params string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                WriteValue(valueTag, i == 0 ? name : "", Encoding.UTF8.GetBytes(values[i]));
            }
        }

        internal void Add(byte valueTag, string name, int value)
        {
            byte[] bytes = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(value));
            WriteValue(valueTag, name, bytes);
        }

        /// <summary>
        /// Closes the attributes; a document, if any, follows these bytes.
        /// </summary>
        internal byte[] ToArray()
        {
            writer.Write(TagEnd);
            writer.Flush();
            return stream.ToArray();
        }

        internal static IppMessage Parse(byte[] data)
        {
            IppMessage answer = new IppMessage();
            answer.StatusCode = (data[2] << 8) | data[3];
            int pos = 8;
            string lastName = null;
            while (pos < data.Length && data[pos] != TagEnd)
            {
                byte tag = data[pos++];
                if (tag < 0x10)
                {
                    continue;
                }
                int nameLength = (data[pos] << 8) | data[pos + 1];
                string name = Encoding.UTF8.GetString(data, pos + 2, nameLength);
                pos += 2 + nameLength;
                int valueLength = (data[pos] << 8) | data[pos + 1];
                pos += 2;
                if (nameLength > 0)
                {
                    lastName = name;
                }
                List<object> values;
                if (!answer.Attributes.TryGetValue(lastName, out values))
                {
                    values = new List<object>();
                    answer.Attributes[lastName] = values;
                }
                if ((tag == TagInteger || tag == TagEnum) && valueLength == 4)
                {
                    values.Add((data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3]);
                }
                else if (tag == TagBoolean && valueLength == 1)
                {
                    values.Add(data[pos] != 0);
                }
                else
                {
                    values.Add(Encoding.UTF8.GetString(data, pos, valueLength));
                }
                pos += valueLength;
            }
            return answer;
        }

        /// <summary>
        /// The first value of an attribute, or the fallback when the answer does not hold it.
        /// </summary>
        internal T Get<T>(string name, T fallback)
        {
            List<object> values;
            if (Attributes.TryGetValue(name, out values) && values.Count > 0 && values[0] is T)
            {
                return (T)values[0];
            }
            return fallback;
        }

        private void WriteValue(byte valueTag, string name, byte[] value)
        {
            byte[] nameBytes = Encoding.UTF8.GetBytes(name);
            writer.Write(valueTag);
            WriteInt16((short)nameBytes.Length);
            writer.Write(nameBytes);
            WriteInt16((short)value.Length);
            writer.Write(value);
        }

        private void WriteInt16(short value)
        {
            writer.Write(System.Net.IPAddress.HostToNetworkOrder(value));
        }

        private void WriteInt32(int value)
        {
            writer.Write(System.Net.IPAddress.HostToNetworkOrder(value));
        }
    }
}
