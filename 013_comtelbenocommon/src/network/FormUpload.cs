/*
 * Builds a whole multipart/form-data body in memory from a name-to-value dictionary and sends it
 * as one POST. MultipartFormPost picks a fresh boundary and has GetMultipartFormData encode every
 * entry as a part opened by that boundary. It then sets the content headers and exact length,
 * writes the buffer and waits for the reply. File sizes add fully to memory use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace com.telbeno.common.network
{
    /// <summary>
    /// A multipart/form-data POST of fields and files.
    /// </summary>
    public static class FormUpload
    {
        public class FileParameter
        {
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }

            public FileParameter(byte[] file, string fileName, string contentType)
            {
                File = file;
                FileName = fileName;
                ContentType = contentType;
            }
        }

        /// <summary>
        /// A FileParameter value goes as a file part, any other value as a text field. Throws
        /// WebException when the server answers an error.
        /// </summary>
        public static HttpWebResponse MultipartFormPost(string postUrl, string userAgent, Dictionary<string, object> postParameters)
        {
            // A new GUID in "N" form gives 32 hex digits, making a collision with part content
            // unlikely; the same string must go in the header and the body.
            string boundary = "----------" + Guid.NewGuid().ToString("N");
            byte[] formData = GetMultipartFormData(postParameters, boundary);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(postUrl);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = userAgent;
            // Length comes from the finished buffer, so it matches the bytes written below
            // exactly.
            request.ContentLength = formData.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(formData, 0, formData.Length);
            }

            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// Each part is "--boundary", its headers, a blank line, the content and CRLF; e.g. key "a"
        /// with value "x" gives "--B\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\nx\r\n".
        /// </summary>
        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            Encoding encoding = Encoding.UTF8;
            using (MemoryStream formDataStream = new MemoryStream())
            {
                foreach (KeyValuePair<string, object> param in postParameters)
                {
                    string header;
                    FileParameter file = param.Value as FileParameter;
                    if (file != null)
                    {
                        // A missing file name falls back to the key, a missing type to
                        // application/octet-stream.
                        header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
                            boundary, param.Key, file.FileName ?? param.Key, file.ContentType ?? "application/octet-stream");
                        formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));
                        formDataStream.Write(file.File, 0, file.File.Length);
                    }
                    else
                    {
                        // The value goes in via string.Format, so it is written as its ToString
                        // and a null becomes empty.
                        header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                            boundary, param.Key, param.Value);
                        formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));
                    }

                    // This CRLF ends the part, so the next "--boundary" or the footer starts on
                    // its own line.
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, 2);
                }

                // The trailing "--" after the boundary marks the end of the body.
                string footer = "--" + boundary + "--\r\n";
                formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));
                return formDataStream.ToArray();
            }
        }
    }
}
