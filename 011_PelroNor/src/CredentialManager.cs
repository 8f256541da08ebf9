using System.IO;
using Newtonsoft.Json;

namespace PelroNor
{
    /// <summary>
    /// Keeps the agent's login (a Login as JSON) in a file.
    /// </summary>
    public class CredentialManager
    {
        public void SaveCredentials(string userid, string password, string fileName)
        {
            Login login = new Login { userid = userid, password = password };
            File.WriteAllText(fileName, JsonConvert.SerializeObject(login));
        }

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        public Login LoadCredentials(string fileName)
        {
            if (!File.Exists(fileName))
                return null;
            return JsonConvert.DeserializeObject<Login>(File.ReadAllText(fileName));
        }
    }
}
