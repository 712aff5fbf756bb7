/*
 * Checks script files in the policy manager folder against hashes stored in the database, and
 * stores fresh hashes for them. Saving hashes each script file that exists, encrypts each hash
 * with a key given by the caller, and writes them all through IDataAccess in one call. Before that
 * save, it reads the alert policy's version into the central data store. Validation reads the
 * stored encrypted hash for one file, decrypts it with the key returned by GetRandomSecureKey and
 * compares it with a fresh hash of the file on disk. Validation therefore depends on
 * SaveHashDetails being given the same key that GetRandomSecureKey later returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.XmlSchemaDefinition.Generated;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    ///  class for handling file related operation
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal class ConfigurationFileManager : IConfigurationFileManager
    {
        private readonly IDataAccess DataAccess;
        private readonly IEncryptionDecryption EncryptionDecryption;
        private readonly ILogger Logger = LogManager.GetLogger(typeof(ConfigurationFileManager));
        /// <summary>
        ///  ctor for ConfigurationFileManager
        /// </summary>
        /// <param name="dataAccess"></param>
        public ConfigurationFileManager(IDataAccess dataAccess, IEncryptionDecryption encryptionDecryption)
        {
            DataAccess = dataAccess;
            EncryptionDecryption = encryptionDecryption;
        }

        /// <summary>
        /// Method to validate the hash of the script file against the hash stored in the database.
        /// </summary>
        /// <param name="scriptFile"></param>
        /// <returns>true - if the file hash matches the stored hash, otherwise false</returns>
        bool IConfigurationFileManager.ValidateFileHash(EScriptFile scriptFile)
        {

            string folderPath = FolderPath.GetFolderPath(EFeaurePath.PolicyManager, Utilities.ProgramDataDir);
            var file = Path.Combine(folderPath, Utilities.scriptFileDetails[scriptFile]);

            // Empty when no row exists or the read fails; that case, or a missing file, goes
            // straight to the false result.
            string encryptedHash = DataAccess.GetFileHash(scriptFile.ToString());
            if (!string.IsNullOrEmpty(encryptedHash) && System.IO.File.Exists(file))
            {
                string hash = HashUtility.GetHashFromFile(file);
                // GetRandomSecureKey returns null when no settings row exists and an empty string
                // on failure; the IsNullOrEmpty check covers both.
                string secureKey = DataAccess.GetRandomSecureKey();

                if (!string.IsNullOrEmpty(secureKey))
                {
                    var decryptedHash = EncryptionDecryption.DecryptString(encryptedHash, secureKey);
                    // The comparison ignores case, so hash text that differs only in letter case
                    // still counts as a match.
                    if (decryptedHash != null && hash.Equals(decryptedHash, StringComparison.InvariantCultureIgnoreCase))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Save file details in to the database
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool IConfigurationFileManager.SaveHashDetails(string key, ICentralDataStore centralDataStore)
        {
            var hashDetails = new List<HashDetails>();
            // Every EScriptFile value is tried; files absent on disk are skipped, so they get no
            // new row and any row already stored for them keeps its old hash.
            foreach (var scriptFile in Enum.GetValues(typeof(EScriptFile)))
            {
                string folderPath = FolderPath.GetFolderPath(EFeaurePath.PolicyManager, Utilities.ProgramDataDir);
                var file = Path.Combine(folderPath, Utilities.scriptFileDetails[(EScriptFile)scriptFile]);
                if (System.IO.File.Exists(file))
                {
                    string hash = HashUtility.GetHashFromFile(file);
                    // Name is the enum member name, the same string ValidateFileHash passes to
                    // GetFileHash, which is how the row is found again.
                    var hashDetail = new HashDetails()
                    {
                        Name = scriptFile.ToString(),
                        Hash = EncryptionDecryption.EncryptString(hash, key),
                        ModifiedTime = DateTime.Now.ToUnixTimeStamp()
                    };
                    hashDetails.Add(hashDetail);
                }
            }
            // Runs before the database save. Its exceptions are logged inside and not rethrown, so
            // a missing or unreadable alert policy file does not stop the hashes being saved; the
            // return value depends only on DataAccess.SaveHashDetails.
            ReadAlertPolicyVersion(centralDataStore);
            return DataAccess.SaveHashDetails(hashDetails);
        }
        /// <summary>
        ///  fetch the file and save it in database
        /// </summary>        
        private void ReadAlertPolicyVersion(ICentralDataStore centralDataStore)
        {
            Logger.Info($"Processing Policy Manager - ReadAlertPolicyVersion");
            try
            {
                string folderPath = FolderPath.GetFolderPath(EFeaurePath.PolicyManager, Utilities.ProgramDataDir);
                var policies = CommonUtility.ReadPolicies(Path.Combine(folderPath, Utilities.scriptFileDetails[EScriptFile.AlertPolicy]));                
                centralDataStore.SaveAppSettingValueAsync(EAppSetting.PolicyManagerVersion, policies.Version);
                Logger.Info($"Processing Policy Manager - ReadAlertPolicyVersion - PolicyVersion {policies.Version}");
            }
            catch (Exception ex)
            {
                Logger.Error($"Error Occurred while processing ReadAlertPolicyVersion {ex.Message}");
            }
        }
    }
}
