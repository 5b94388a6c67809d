/*
 * Talks to a remote licensing and update service over HTTPS. CheckForUpdate compares a published
 * version with the running assembly. The activate, deactivate, force-deactivate and verify methods
 * send the account's serial number and machine code from Settings and write the outcome back to
 * Settings. Each of the five methods installs TrustAllCertificatePolicy, gives the request and its
 * proxy default credentials, and reads the whole response body line by line before decoding it.
 * Update replies go through JsonDeserializer, while the licensing replies go through ParseJson,
 * which handles only two flat shapes. The licensing methods return an empty string when no error
 * was recorded and an error text otherwise.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using MidaDor.Cloud.DropBox;
using System.Collections.Generic;

namespace MidaDor
{
	/// <summary>
	/// Summary description for Activation.
	/// </summary>
	static class Activation
	{
		/// <summary>
		/// Decodes the server's reply by string splitting and supports only two shapes. Closing
		/// braces are removed and the text is split on '{'. Three pieces mean a named object:
		/// {"activate":{"identifier":"abc","skin_id":"1"}} gives key activate mapped to a
		/// dictionary of identifier=abc and skin_id=1. Any other count is read as one named array:
		/// {"errors":["a","b"]} gives key errors mapped to the string array {a, b}.
		/// </summary>
		private static Dictionary<string, object> ParseJson(string json)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();

			// Empty input returns an empty dictionary, so callers then find neither errors nor a
			// named object.
			if (json.Length > 0)
			{
				Dictionary<string, object> attribs = new Dictionary<string, object>();

				string[] items = json.Replace("}", "").Replace("}", "").Split(new char[] { '{' });

				if (items.Length == 3)
				{
					// Pairs are split on commas and colons with no regard for quotes, so only the
					// text between a pair's first and second colon is kept as its value.
					string[] attribItems = items[2].Split(new char[] { ',' });
					foreach (string attrib in attribItems)
					{
						string[] kvPair = attrib.Split(new char[] { ':' });
						// Add throws on a repeated key; every caller wraps ParseJson in a try and
						// returns the exception message.
						attribs.Add(kvPair[0].Replace("\"", ""), kvPair[1].Replace("\"", ""));
					}
					dict.Add(
						items[1].Replace(":", "").Replace("\"", ""),
						attribs);
				}
				else
				{
					// Text with no '{' splits into one element, so items[1] throws and the
					// caller's catch turns that into the returned message.
					string[] attrItems = items[1].Split(new char[] { ':' });
					string[] arr = attrItems[1].Replace("[", "").Replace("]", "").Split(new char[] { ',' });
					string[] att = new string[arr.Length];
					for (int i = 0; i < arr.Length; i++)
					{
						att[i] = arr[i].Replace("\"", "");
					}
					// The value is a string[], which is why callers can cast it to Array and
					// enumerate strings.
					dict.Add(attrItems[0].Replace("\"", ""), att);
				}
			}

			return dict;
		}

		/// <summary>
		/// The certificate callback installed before each request accepts a server certificate only
		/// when the reported problem code is zero.
		/// </summary>
		public class TrustAllCertificatePolicy : System.Net.ICertificatePolicy
		{
			public TrustAllCertificatePolicy()
			{
			}

			public bool CheckValidationResult(ServicePoint sp,
				System.Security.Cryptography.X509Certificates.X509Certificate cert,
				WebRequest req,
				int problem)
			{
				return problem == 0;
			}
		}

		/// <summary>
		/// Returns true only when the request or the decoding throws, with notes set to a
		/// connection message. Otherwise it returns false, with notes holding either the server's
		/// errors joined by newlines or the release notes. date is changed only when a version was
		/// parsed.
		/// </summary>
		public static bool CheckForUpdate(ref string notes, ref string link, ref string major, ref string minor, ref string build, ref DateTime date, ref bool update)
		{
			// The string outputs and the update flag start empty on every path; date is not reset
			// here.
			update = false;
			notes = string.Empty;
			link = string.Empty;
			major = string.Empty;
			minor = string.Empty;
			build = string.Empty;

			System.Net.ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

			string myURL = "https://www.ValleZo.com/getupdates.php?version=MidaDor%20App&platform=Windows%20Mobile%206.x";

			try
			{
				// Create a request instance
				HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(myURL);
				// The timeout is in milliseconds, so 30 seconds.
				myHttpWebRequest.Timeout = 30 * 1000;

				// If no credentials have been assigned, use the default credentials
				if (myHttpWebRequest.Credentials == null)
				{
					myHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
				}

				// If a default proxy has been assigned, and the credentials for the proxy have not been set, use the default credentials
				if (myHttpWebRequest.Proxy != null && myHttpWebRequest.Proxy.Credentials == null)
				{
					myHttpWebRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
				}

				// GetResponse throws on a connection failure or an HTTP error status, which lands
				// in the outer catch and returns true.
				HttpWebResponse myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
				Stream receiveStream = myHttpWebResponse.GetResponseStream();
				string json = "";
				if (receiveStream != null)
				{
					using (StreamReader sr = new StreamReader(receiveStream))
					{
						while (!sr.EndOfStream)
						{
							// ReadLine strips line breaks, so the body is joined without them
							// before decoding.
							json += sr.ReadLine();
						}
					}
				}

				JsonDeserializer jd = new JsonDeserializer();
				Responses.GetUpdates returnValues = jd.Deserialize<Responses.GetUpdates>(json);

				// An errors list takes precedence, and an update block is then ignored.
				if (returnValues.Errors != null)
				{
					foreach (string error in returnValues.Errors)
					{
						if (notes != string.Empty) notes += "\n";
						notes += error;
					}
				}
				else if (returnValues.Update != null)
				{
					// A non-numeric version part makes Int32.Parse throw, and the empty catch then
					// leaves update false and the outputs empty.
					try
					{
						// check for update here
						Version myUrlVersion = new Version(Int32.Parse(returnValues.Update.Major),
							Int32.Parse(returnValues.Update.Minor),
							Int32.Parse(returnValues.Update.Build));

						System.Reflection.AssemblyName myExecAssembly = System.Reflection.Assembly.GetExecutingAssembly().GetName();
						// Only major, minor and build are compared. Version compares them part by
						// part as numbers, so server 1.2.10 against app 1.2.9 sets update to true.
						Version thisAppVersion = new Version(myExecAssembly.Version.Major, myExecAssembly.Version.Minor, myExecAssembly.Version.Build);

						// compare
						if (myUrlVersion > thisAppVersion)
						{
							update = true;
						}
						else
						{
							// if no updates reset the remind update time to zero, so use can be regularly reminded to renew their license
							Settings.Update_RemindTime = default(DateTime);
						}

						// These are copied whether or not the version is newer, so the caller gets
						// the latest published details either way.
						notes = returnValues.Update.Notes;
						link = returnValues.Update.Link;
						major = returnValues.Update.Major;
						minor = returnValues.Update.Minor;
						build = returnValues.Update.Build;
						date = DateTime.Now;
					}
					catch
					{
					}
				}
			}
			catch (Exception)
			{
				notes = @"Unable to check for updates, make sure you have an Internet connection";
				return true;
			}
			return false;
		}

		/// <summary>
		/// On an empty message, the identifier, expiration date and skin ID from the reply are
		/// stored, the account is marked activated and the settings are saved.
		/// </summary>
		public static string ActivateMidaDor()
		{
			// Processes pending window messages before the request below blocks for up to 30
			// seconds.
			System.Windows.Forms.Application.DoEvents();

			System.Net.ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

			string myURL =
				"https://store.ValleZo.com/api-activate?serial_number={0}&name={1}&email={2}&machine_code={3}&version=MidaDor%20App&platform=Windows%20Mobile%206.x";

			// The free-text fields are escaped for the query string; the machine code is inserted
			// as it is.
			string name = Uri.EscapeDataString(Settings.AccountName);
			string serialNumber = Uri.EscapeDataString(Settings.AccountSerialNumber);
			string email = Uri.EscapeDataString(Settings.AccountEmail);

			myURL = String.Format(myURL, serialNumber, name, email, Settings.AccountMachineCode);

			string identifier = string.Empty;
			string expirationDate = string.Empty;
			string skinID = string.Empty;
			string message = string.Empty;

			HttpWebResponse myHttpWebResponse = null;

			HttpWebRequest myHttpWebRequest = (HttpWebRequest)HttpWebRequest.Create(myURL);
			myHttpWebRequest.Timeout = 30 * 1000;

			if (myHttpWebRequest.Credentials == null)
			{
				myHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
			}

			if (myHttpWebRequest.Proxy != null && myHttpWebRequest.Proxy.Credentials == null)
			{
				myHttpWebRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}

			// Any failure here, including an HTTP error status, is swallowed and leaves the
			// response null, which becomes the connection message below.
			try
			{
				myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
			}
			catch (Exception)
			{
			}

			if (myHttpWebResponse == null)
			{
				message = "Unable to activate, make sure you have an Internet connection";
			}
			else
			{
				try
				{
					Stream receiveStream = myHttpWebResponse.GetResponseStream();

					string json = "";
					using (StreamReader sr = new StreamReader(receiveStream))
					{
						while (!sr.EndOfStream)
						{
							json += sr.ReadLine();
						}
					}

					Dictionary<string, object> returnedValues = ParseJson(json);

					if (returnedValues != null && returnedValues.ContainsKey("errors"))
					{
						Array errors = ((Array)returnedValues["errors"]);
						foreach (string error in errors)
						{
							if (message == string.Empty) message += "\n";
							message += error;
						}
					}
					else if (returnedValues != null && returnedValues.ContainsKey("activate"))
					{
						Dictionary<string, object> attribs = (Dictionary<string, object>)returnedValues["activate"];

						// A missing key throws KeyNotFoundException, and its message becomes the
						// return value.
						identifier = (string)attribs["identifier"];
						expirationDate = (string)attribs["expiration_date"];
						skinID = (string)attribs["skin_id"];
					}
				}
				catch (Exception ex)
				{
					message = ex.Message;
				}
			}

			// A reply with neither key also leaves the message empty, so empty strings are stored
			// and the account is still marked activated.
			if (message == string.Empty)
			{
				Settings.AccountIdentifier = identifier;
				Settings.AccountExpiresOn = expirationDate;
				Settings.AccountSkinID = skinID;
				Settings.AccountActivated = true;
				Settings.SaveSettings();
			}
			return message;
		}

		/// <summary>
		/// On an empty message the account is marked not activated and saved; otherwise the error
		/// text is returned and the settings stay unchanged.
		/// </summary>
		public static string DeactivateMidaDor()
		{
			System.Windows.Forms.Application.DoEvents();

			System.Net.ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

			string myURL = "https://store.ValleZo.com/api-deactivate?serial_number={0}&machine_code={1}&version=MidaDor%20App&platform=Windows%20Mobile%206.x";

			string serialNumber = Uri.EscapeDataString(Settings.AccountSerialNumber);

			myURL = String.Format(myURL, serialNumber, Settings.AccountMachineCode);

			string message = string.Empty;

			HttpWebResponse myHttpWebResponse = null;

			HttpWebRequest myHttpWebRequest = (HttpWebRequest)HttpWebRequest.Create(myURL);
			myHttpWebRequest.Timeout = 30 * 1000;

			if (myHttpWebRequest.Credentials == null)
			{
				myHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
			}

			if (myHttpWebRequest.Proxy != null && myHttpWebRequest.Proxy.Credentials == null)
			{
				myHttpWebRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}

			try
			{
				myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
			}
			catch (Exception)
			{
			}

			if (myHttpWebResponse == null)
			{
				message = "Unable to deactivate, make sure you have an Internet connection";
			}
			else
			{
				try
				{
					Stream receiveStream = myHttpWebResponse.GetResponseStream();

					string json = "";
					if (receiveStream != null)
					{
						using (StreamReader sr = new StreamReader(receiveStream))
						{
							while (!sr.EndOfStream)
							{
								json += sr.ReadLine();
							}
						}
					}

					Dictionary<string, object> returnedValues = ParseJson(json);

					// Only errors are checked, so any reply without them, including an empty body,
					// counts as success.
					if (returnedValues.ContainsKey("errors"))
					{
						Array errors = ((Array)returnedValues["errors"]);
						foreach (string error in errors)
						{
							if (message == string.Empty) message += "\n";
							message += error;
						}
					}
				}
				catch (Exception ex)
				{
					message = ex.Message;
				}
			}

			if (message == string.Empty)
			{
				Settings.AccountActivated = false;
				Settings.SaveSettings();
			}
			return message;
		}

		/// <summary>
		/// Sends the same request and handles it as DeactivateMidaDor does, except that the serial
		/// number is not escaped and no platform parameter is sent.
		/// </summary>
		public static string ForceDeactivateMidaDor()
		{
			System.Windows.Forms.Application.DoEvents();

			System.Net.ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

			string myURL = "https://store.ValleZo.com/api-deactivate?serial_number={0}&machine_code={1}&version=MidaDor%20App";

			myURL = String.Format(myURL, Settings.AccountSerialNumber, Settings.AccountMachineCode);

			string message = string.Empty;

			HttpWebResponse myHttpWebResponse = null;
			HttpWebRequest myHttpWebRequest = (HttpWebRequest)HttpWebRequest.Create(myURL);
			myHttpWebRequest.Timeout = 30 * 1000;

			if (myHttpWebRequest.Credentials == null)
			{
				myHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
			}

			if (myHttpWebRequest.Proxy != null && myHttpWebRequest.Proxy.Credentials == null)
			{
				myHttpWebRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}

			try
			{
				myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
			}
			catch (Exception)
			{
			}

			if (myHttpWebResponse == null)
			{
				message = "Unable to deactivate, make sure you have an Internet connection";
			}
			else
			{
				try
				{
					Stream receiveStream = myHttpWebResponse.GetResponseStream();

					string json = "";
					if (receiveStream != null)
					{
						using (StreamReader sr = new StreamReader(receiveStream))
						{
							while (!sr.EndOfStream)
							{
								json += sr.ReadLine();
							}
						}
					}

					Dictionary<string, object> returnedValues = ParseJson(json);

					if (returnedValues.ContainsKey("errors"))
					{
						Array errors = ((Array)returnedValues["errors"]);
						foreach (string error in errors)
						{
							if (message == string.Empty) message += "\n";
							message += error;
						}
					}
				}
				catch (Exception ex)
				{
					message = ex.Message;
				}
			}

			if (message == string.Empty)
			{
				Settings.AccountActivated = false;
				Settings.SaveSettings();
			}
			return message;
		}

		/// <summary>
		/// Uses a 10-second timeout and makes no DoEvents call. With a reply, any error clears the
		/// activated flag, while a reply without errors stores the returned values and sets the
		/// flag. With no reply nothing changes and an empty string is returned, the same as a
		/// successful verify.
		/// </summary>
		public static string VerifyMidaDor()
		{
			System.Net.ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

			string myURL = "https://store.ValleZo.com/api-verify?serial_number={0}&machine_code={1}&version=MidaDor%20App&platform=Windows%20Mobile%206.x";

			myURL = String.Format(myURL, Settings.AccountSerialNumber, Settings.AccountMachineCode);

			string identifier = string.Empty;
			string expirationDate = string.Empty;
			string skinID = string.Empty;
			string message = string.Empty;

			HttpWebResponse myHttpWebResponse = null;
			HttpWebRequest myHttpWebRequest = (HttpWebRequest)HttpWebRequest.Create(myURL);
			myHttpWebRequest.Timeout = 10 * 1000;

			if (myHttpWebRequest.Credentials == null)
			{
				myHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
			}

			if (myHttpWebRequest.Proxy != null && myHttpWebRequest.Proxy.Credentials == null)
			{
				myHttpWebRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}

			try
			{
				myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
			}
			catch (Exception)
			{
			}

			if (myHttpWebResponse != null)
			{
				try
				{
					Stream receiveStream = myHttpWebResponse.GetResponseStream();
					string json = "";

					using (StreamReader sr = new StreamReader(receiveStream))
					{
						while (!sr.EndOfStream)
						{
							json += sr.ReadLine();
						}
					}

					Dictionary<string, object> returnedValues = ParseJson(json);

					if (returnedValues.ContainsKey("errors"))
					{
						Array errors = ((Array)returnedValues["errors"]);
						foreach (string error in errors)
						{
							if (message == string.Empty) message += "\n";
							message += error;
						}
					}
					else if (returnedValues.ContainsKey("verify"))
					{
						Dictionary<string, object> attribs = (Dictionary<string, object>)returnedValues["verify"];

						identifier = (string)attribs["identifier"];
						expirationDate = (string)attribs["expiration_date"];
						skinID = (string)attribs["skin_id"];
					}
				}
				catch (Exception ex)
				{
					message = ex.Message;
				}

				if (message != string.Empty)
				{
					// not-activated / invalid - reset locally stored settings so that re-activation will work
					Settings.AccountActivated = false;
					Settings.SaveSettings();
				}
				else
				{
					Settings.AccountIdentifier = identifier;
					Settings.AccountExpiresOn = expirationDate;
					Settings.AccountSkinID = skinID;
					Settings.AccountActivated = true;
					Settings.SaveSettings();
				}
			}
			return message;
		}
	}
}
