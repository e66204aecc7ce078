/*
 * Sends a form-style POST over `WebRequest` and returns the whole response body as a string. The
 * target URL is echoed to the console first.
 */
using System;
using System.Net;
using System.IO;


namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class WebRequestHelper
    {

        public static string SendPostRequest(string url, string content, string contentType = "application/x-www-form-urlencoded")
        {
            Console.WriteLine("---------------------------------- \n" + url);

            WebRequest request = WebRequest.Create(url);
            request.Method = "POST";
            // `ContentLength` must be the byte count, not the character count. For example, "é" is
            // one character but two UTF-8 bytes.
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(content);
            request.ContentType = contentType;
            request.ContentLength = byteArray.Length;

            // Getting Request Stream and Writing Data.
            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            // The request stream is closed before `GetResponse`, which completes the upload.
            // `GetResponse` throws `WebException` on non-success HTTP status.
            dataStream.Close();

            // Getting Response
            WebResponse response = request.GetResponse();
            dataStream = response.GetResponseStream();
            StreamReader reader = new StreamReader(dataStream);
            string resultString = reader.ReadToEnd();
            reader.Close();
            dataStream.Close();
            response.Close();

            return resultString;
        }
    }
}
