/*
 * Static helpers for a client that moves files and script data as XML, with binary content carried
 * as Base64 text. Binary content goes either into one Base64 string or into a run of child Data
 * elements, each holding one Base64-encoded block of at most 1024 bytes.
 * ConvertBase64StringToXElement and WriteFileToBase64Element build these blocks, and
 * ConvertXmlBase64ToBytes joins them back together through Combine. Script data is GZip-compressed
 * and then Base64-encoded as one string. Other members are XmlWriter and XElement extensions and
 * simple string conversions between UTF-8 bytes and first-letter casing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;

namespace SessionClient
{
    public static class Helper
    {
        /// <summary>
        /// Block size shared by both chunked encoders, so every Data element decodes to at most
        /// 1024 bytes.
        /// </summary>
        const int bufferSize = 1024;
        public const string scriptType = "Obnevio.QuickFields.Scripting.QFScript, Obnevio.QuickFields.Base, Version=8.1.0.0, Culture=neutral, PublicKeyToken=null";

        public static string ConvertBytesToString(byte[] bytes)
        {
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        public static byte[] ConvertStringToBytes(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Looks through the direct children only, in document order, and returns the first Folder
        /// whose Name attribute equals name. If none matches, a new empty Folder is appended at the
        /// end, so repeated calls with the same name return the same element.
        /// </summary>
        public static XElement CreateIfHasNoFolderWithName(this XElement parent, string name)
        {
            XElement currentElement = (XElement)parent.FirstNode;
            while (currentElement != null)
            {
                if (currentElement.Name.ToString().Equals("Folder") &&
                    currentElement.Attribute("Name").Value.ToString().Equals(name))
                {
                    break;
                }

                currentElement = (XElement)currentElement.NextNode;
            }

            if (currentElement == null)
            {
                currentElement = new XElement("Folder");
                currentElement.SetAttributeValue("Name", name);
                parent.Add(currentElement);
            }

            return currentElement;
        }

        public static void SaveStreamToFile(string filename, Stream stream)
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.Create))
            {
                // Rewinding means the whole stream is copied whatever its current position, so the
                // stream must be seekable. FileMode.Create replaces an existing file.
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fileStream);
            }
        }

        /// <summary>
        /// Reading starts at the stream's current position, with no rewind. The result has the
        /// Data-child layout that ConvertXmlBase64ToBytes reads back.
        /// </summary>
        public static XElement ConvertBase64StringToXElement(string xName, Stream stream)
        {
            List<XElement> xDataList = new List<XElement>();
            byte[] buf = new byte[bufferSize];
            int readBytesNumber = stream.Read(buf, 0, bufferSize);
            // The loop continues until the stream ends. Each read becomes one Data element, which
            // may be shorter than a full 1024-byte block.
            while (readBytesNumber > 0)
            {
                // Only the bytes actually read are encoded.
                xDataList.Add(new XElement("Data", Convert.ToBase64String(buf, 0, readBytesNumber)));
                readBytesNumber = stream.Read(buf, 0, bufferSize);
            }

            if (readBytesNumber > 0)
            {
                xDataList.Add(new XElement("Data", Convert.ToBase64String(buf, 0, readBytesNumber)));
            }

            return new XElement(xName, xDataList);
        }

        /// <summary>
        /// Decodes each child in turn and appends its bytes, so children of 1024 and 452 bytes give
        /// a 1476-byte array. An element with no children gives null rather than an empty array.
        /// </summary>
        public static byte[] ConvertXmlBase64ToBytes(XElement element)
        {
            byte[] resultBytes = null;
            XElement dataElement = (XElement)element.FirstNode;
            while (dataElement != null)
            {
                byte[] currentBytes = Convert.FromBase64String(dataElement.Value);
                if (resultBytes == null)
                {
                    resultBytes = currentBytes;
                }
                else
                {
                    resultBytes = Combine(resultBytes, currentBytes);
                }

                dataElement = (XElement)dataElement.NextNode;
            }

            return resultBytes;
        }

        /// <summary>
        /// The writer is flushed but not disposed, because disposing it would also close the
        /// MemoryStream. The position is reset so callers read from the start.
        /// </summary>
        public static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Allocates a new array holding first followed by second, for example 3 and 2 bytes give
        /// 5. Neither input is changed.
        /// </summary>
        public static byte[] Combine(byte[] first, byte[] second)
        {
            byte[] ret = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, ret, 0, first.Length);
            Buffer.BlockCopy(second, 0, ret, first.Length, second.Length);
            return ret;
        }

        /// <summary>
        /// An Encoding attribute of Base64Chunk or Base64 is written in every case, so readers know
        /// which layout follows.
        /// </summary>
        public static void WriteFileToBase64Element(this XmlWriter writer, string element, string filename, bool useChunkEncoding)
        {
            string encoding = useChunkEncoding ? "Base64Chunk" : "Base64";

            writer.WriteStartElement(element);
            writer.WriteAttributeString("Encoding", encoding);

            if (File.Exists(filename))
            {
                // Each read of up to 1024 bytes becomes one Data element. A 2500-byte file gives
                // Data elements of 1024, 1024 and 452 bytes, which is 1368, 1368 and 604 Base64
                // characters.
                if (useChunkEncoding)
                {
                    // Split to different Data elements
                    byte[] buffer = new byte[bufferSize];
                    using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        int bytesRead = 0;
                        do
                        {
                            bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                            if (bytesRead != 0)
                            {
                                // Calling Convert.ToBase64String on a byte array doesn't put newline in between Base64String, so base64 doesn't get split up
                                string data = Convert.ToBase64String(buffer, 0, bytesRead);
                                writer.WriteElementString("Data", data);
                            }
                        } while (bytesRead != 0);
                    }
                }
                else
                {
                    // Put all the bytes to the main element
                    string data = Convert.ToBase64String(File.ReadAllBytes(filename), Base64FormattingOptions.InsertLineBreaks);
                    writer.WriteString(data);
                }
            }
            else
            {
                // Write nil element if file does not exist
                writer.WriteAttributeString("IsNil", true);
            }

            writer.WriteEndElement();
        }

        public static void WriteAttributeString(this XmlWriter writer, string attributeName, bool value)
        {
            // bool.ToString gives "True" or "False", and lowercasing turns these into the XML
            // Schema forms "true" and "false".
            writer.WriteAttributeString(attributeName, value.ToString(CultureInfo.InvariantCulture).ToLowerInvariant());
        }

        public static string GetXmlStartElement(string name)
        {
            return "<" + name + ">";
        }

        public static string GetXmlEndElement(string name)
        {
            return "</" + name + ">";
        }

        /// <summary>
        /// Writes only the element's name and attributes, not its children or text. The caller
        /// writes the content and must close the element with WriteEndElement.
        /// </summary>
        public static void WriteStartElement(this XElement element, XmlWriter writer)
        {
            writer.WriteStartElement(element.Name.ToString());
            foreach (XAttribute attribute in element.Attributes())
            {
                writer.WriteAttributeString(attribute.Name.ToString(), attribute.Value.ToString());
            }
        }

        public static void WriteEndElement(this XElement element, XmlWriter writer)
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// rawSize sets the length of the output array. Read may return fewer bytes than asked, so
        /// the loop keeps reading until the array is full or the data ends. If the data ends early,
        /// the remaining bytes stay zero.
        /// </summary>
        public static byte[] DecompressScriptData(string compressedData, int rawSize)
        {
            byte[] gzip = Convert.FromBase64String(compressedData);
            byte[] rawBytes = new byte[rawSize];
            using (var stream = new MemoryStream(gzip))
            {
                using (var zipstream = new GZipStream(stream, CompressionMode.Decompress, true))
                {
                    int totalRead = 0;
                    while (totalRead < rawBytes.Length)
                    {
                        int read = zipstream.Read(rawBytes, totalRead, rawBytes.Length - totalRead);
                        if (read == 0)
                        {
                            break;
                        }

                        totalRead += read;
                    }
                }
            }

            return rawBytes;
        }

        public static string CompressScriptData(byte[] data, int compressedSize)
        {
            using (var stream = new MemoryStream())
            {
                // The GZip stream is closed before ToArray so its final block and trailer are
                // written into the MemoryStream. leaveOpen keeps the MemoryStream usable after
                // that close.
                using (var zipStream = new GZipStream(stream, CompressionMode.Compress, true))
                {
                    zipStream.Write(data, 0, data.Length);
                }

                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string. Otherwise only the first character is
        /// uppercased with the current culture, so "firstName" becomes "FirstName".
        /// </summary>
        public static string ConvertFromJsonString(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
            {
                return string.Empty;
            }

            char[] characters = inputString.ToCharArray();
            characters[0] = char.ToUpper(characters[0]);
            return new string(characters);
        }

        public static string ConvertToJsonString(string inputString)
        {
            // Only the first character changes, so "FirstName" becomes "firstName". This undoes
            // ConvertFromJsonString.
            return inputString.Length == 0 ? inputString : char.ToLower(inputString[0]) + inputString.Substring(1);
        }
    }
}
