/*
 * Builds requests for a remote user service: it fetches cloud credentials, checks a login, and
 * turns a file record into a JSON string. GetAWSCredentials and SaveData read the user's stored
 * configuration through gestorDB. Before any password is sent, CheckTransport requires https or a
 * loopback address. Lookup and parse failures are logged as warnings and the method returns null.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using sqlLite;
using PelvoVel.ClientService.MyJsonCloud;
using JalbeNix.Common;
using Newtonsoft.Json;

namespace JalbeNix.ClientService
{
    

    
    public static class RestClient
    {
        /// <summary>
        /// Used when the UserServiceUrl setting is absent. The value ends in a query mark, so
        /// endpoint names such as getCredential/ are appended directly after it.
        /// </summary>
        private static readonly string baseUrl = ConfigurationManager.AppSettings["UserServiceUrl"] ?? "https://cloudhost.example/userservice.asmx?";

        /// <summary>
        /// The password goes only over https, or to a service on this machine.
        /// </summary>
        private static void CheckTransport(Uri address)
        {
            if (address.Scheme != Uri.UriSchemeHttps && !address.IsLoopback)
                throw new InvalidOperationException(string.Format("{0} is not https: the password is not sent to it.", address));
        }

        public static Credentials GetAWSCredentials(string user)
        {
           
            string rest = string.Format("{0}getCredential/", baseUrl);
            // The check runs before the stored password is read or posted, so a plain-http address
            // throws without sending anything.
            CheckTransport(new Uri(rest));
            string data = string.Empty;
            gestorDB db = new gestorDB();
            ConfigurationClass config = db.readConfiguration(user);
            using (WebClient w = new WebClient())
            {
                var values = new NameValueCollection();
                values["username"] = user;
                values["password"] = config.password;
                var response = w.UploadValues(rest, values);
                // The reply is wrapped in brackets so that a single JSON object parses as a
                // one-element array. Encoding.Default is the machine's default code page.
                data = string.Format("[{0}]", System.Text.Encoding.Default.GetString(response));
            }
            // Only parsing is guarded here. Errors from UploadValues or readConfiguration reach
            // the caller instead of returning null.
            try
            {
                Credentials[] credentialResult = JsonConvert.DeserializeObject<Credentials[]>(data);
                if (credentialResult.Length > 0)
                {
                    return credentialResult[0];
                }
            }
            catch (Exception ex) {
                log.Instance.Warning("Get AWS credentials", ex.Message);
            }
            return null;
        }

        public static Usuario UserAuthentication(string username, string password)
        {
            string results = String.Empty;
            try
            {
                UserServiceSoapClient ws = new UserServiceSoapClient("UserServiceSoap");
                CheckTransport(ws.Endpoint.Address.Uri);
                results = ws.LoginUser(username, password);
                Usuario userResult = JsonConvert.DeserializeObject<Usuario>(results);
                // A reply without an email counts as a failed login. A null result throws on this
                // line, and the catch turns that into a null return.
                if (!String.IsNullOrEmpty(userResult.email)) return userResult;

            }
            catch (Exception ex)
            {
                log.Instance.Warning("user authentication", ex.Message);
            }
            return null;
        }

        public static string SaveData(FileClass item, string user, string fileUniqueName, string cloudName)
        {
            gestorDB db = new gestorDB();
            ConfigurationClass config = db.readConfiguration(user);
            return ConvertToJson(item,fileUniqueName, config.IdElement,user);
        }
        /// <summary>
        /// Convierte un elemento a JSON para despues postearlo a pelvovel
        /// </summary>
        /// <param name="item">Elemento</param>
        /// <returns>String con la informacion del objeto para mandarla por el post</returns>
        private static string ConvertToJson(FileClass item,string uniqueFileName, int userId, string username)
        {
            StringBuilder json = new StringBuilder();
            json.Append("{");
            // Keeps only the text after the last backslash, so C:\docs\a.txt becomes a.txt. A name
            // without any backslash stays whole.
            json.Append(addString(item.FileName.Split(new char[] { '\\' })[item.FileName.Split(new char[] { '\\' }).Length - 1], "setName")); //Nombre del archivo sin ruta
            json.Append(addString(uniqueFileName,"uniqueFileName"));
            json.Append(addString(item.Extension, "setExtencion"));//extension
            json.Append(addString(item.Size.ToString(), "ownSize"));
            json.Append(addString(item.initiateDate, "ownFileCreated"));
            json.Append(addString(item.FullPath, "ownFolder"));//ruta
            json.Append(addString(item.LastModified, "ownFileUpdate"));
            json.Append(addString(System.Environment.MachineName, "ownComputerName"));
            // Takes the first IPv4 address of this host. If there is none, null is passed and
            // addString writes an empty string.
            json.Append(addString(System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork)?.ToString(), "ownIpAddress"));
            json.Append(addString(userId.ToString(), "ownUserid"));
            json.Append(addString("pc" , "ownDeviceDetails"));//Platform
            json.Append(addString(username, "UserName"));
            json.Append(addString(" " , "ownLocation"));
            // Drops the trailing comma that the last addString call leaves before the closing
            // brace.
            json.Remove(json.Length - 1, 1);
            json.Append("}");
            log.Instance.Warning("try save data to string: ", json.ToString());
            return json.ToString();
        }
        private static string addString(string data, string name)
        {
            string json = "";
            try
            {
                // JsonConvert.ToString quotes and escapes the value, so every field is a JSON
                // string. For example, name ownSize with data 42 gives "ownSize": "42", including
                // the comma.
                json = string.Format("\"{0}\": {1},", name, JsonConvert.ToString(data ?? string.Empty));
                log.Instance.Warning(data, string.Format("{0}: {1}", name, data));
            }
            catch (Exception)
            {
                // If formatting fails, the field is written with the value "1" so the object stays
                // well formed.
                json = string.Format("\"{0}\": \"{1}\",", name, "1");
                log.Instance.Warning(data, string.Format("{0}: {1}", name, "1"));
            }
            return json;
        }
    }

}
