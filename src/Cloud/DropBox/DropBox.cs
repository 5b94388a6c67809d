using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using MidaDor.Cloud.DropBox.Responses;
using MidaDor.Cloud.DropBox.Web;

namespace MidaDor.Cloud.DropBox
{
    /// <summary>
    /// A small client for the Dropbox API v1 at Settings.Cloud_DropBoxAddress. Login gets an
    /// access token and the account info; UploadFile sends one photo from the camera folder.
    /// </summary>
    public class DropBox
    {
        private string accessToken;

        /// <summary>
        /// Set by a successful Login. frmSettings clears it when the cloud provider is set to None.
        /// </summary>
        public bool LoggedIn { get; set; }

        /// <summary>
        /// Signs in with client credentials, then reads the account info with the token. Throws
        /// when either request fails, leaving LoggedIn as it was.
        /// </summary>
        public void Login()
        {
            byte[] form = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            string json = Send(Method.POST, "/1/oauth2/token", null, "application/x-www-form-urlencoded", form);
            Dictionary<string, object> token = new JsonDeserializer().Deserialize<Dictionary<string, object>>(json);
            accessToken = (string)token["access_token"];

            json = Send(Method.GET, "/1/account/info", Authorization(), null, null);
            new JsonDeserializer().Deserialize<AccountInfo>(json);
            LoggedIn = true;
        }

        /// <summary>
        /// Sends the photo Settings.CameraFolder\fileName into the Dropbox folder cloudPath, e.g.
        /// "MidaDor\site 4". Returns false on any failure instead of throwing.
        /// </summary>
        public bool UploadFile(string fileName, string cloudPath)
        {
            try
            {
                byte[] body = File.ReadAllBytes(Path.Combine(Settings.CameraFolder, fileName));

                // Dropbox paths use '/', while the upload thread joins folders with '\'.
                StringBuilder path = new StringBuilder("/1/files_put/auto");
                foreach (string segment in cloudPath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    path.Append('/').Append(Uri.EscapeDataString(segment));
                }
                path.Append('/').Append(Uri.EscapeDataString(fileName));

                Send(Method.PUT, path.ToString(), Authorization(), "application/octet-stream", body);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private HttpHeader Authorization()
        {
            return new HttpHeader { Name = "Authorization", Value = "Bearer " + accessToken };
        }

        /// <summary>
        /// Sends one request and returns the reply's text. An error reply is thrown as a
        /// WebException carrying the message of the Dropbox Error it holds.
        /// </summary>
        private static string Send(Method method, string path, HttpHeader header, string contentType, byte[] body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Settings.Cloud_DropBoxAddress.TrimEnd('/') + path);
            request.Method = method.ToString();
            if (header != null)
            {
                request.Headers[header.Name] = header.Value;
            }

            try
            {
                if (body != null)
                {
                    request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    throw;
                }

                string json;
                using (StreamReader reader = new StreamReader(e.Response.GetResponseStream()))
                {
                    json = reader.ReadToEnd();
                }
                Error error = new JsonDeserializer().Deserialize<Error>(json);
                string message = error != null && error.error != null ? error.error : e.Message;
                throw new WebException("Dropbox: " + message, e, e.Status, e.Response);
            }
        }
    }
}
