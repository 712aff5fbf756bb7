// Stand-in for the product's utilities assembly (Torritix.SupportAssist.Client.Utilities and its
// Contracts and AddOnUtility namespaces): file and folder helpers, the policy reader, extensions,
// and the Windows-only helpers that the plug-in only registers.
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Torritix.SupportAssist.Client.XmlSchemaDefinition.Generated;

namespace Torritix.SupportAssist.Client.Utilities.Contracts
{
    public interface IServiceWindowLauncher
    {
        bool CheckAdminPrivilegesForCurrentUser();
    }

    public interface IDllImports
    {
    }

    public interface IRegistryUtility
    {
    }

    public interface ICertificateUtility
    {
    }
}

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Tells whether the current user is an administrator
    /// </summary>
    public class ServiceWindowLauncher : IServiceWindowLauncher
    {
        public bool CheckAdminPrivilegesForCurrentUser()
        {
            return Environment.IsPrivilegedProcess;
        }
    }

    /// <summary>
    /// Native calls; none is used by the policy manager.
    /// </summary>
    public class DllImports : IDllImports
    {
    }

    /// <summary>
    /// Registry access; none is used by the policy manager.
    /// </summary>
    public class RegistryUtility : IRegistryUtility
    {
    }

    /// <summary>
    /// Certificate checks; none is used by the policy manager.
    /// </summary>
    public class CertificateUtility : ICertificateUtility
    {
    }

    /// <summary>
    /// Values shared across the agent
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        /// Cached signed-in user
        /// </summary>
        public static object LoggedInUserInfo { get; set; }
    }

    /// <summary>
    /// Reads the policies document
    /// </summary>
    public static class CommonUtility
    {
        public static Policies ReadPolicies(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (Policies)new XmlSerializer(typeof(Policies)).Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// JSON options
    /// </summary>
    public static class JsonSerializerOptionsUtility
    {
        /// <summary>
        /// Options that allow trailing commas
        /// </summary>
        public static JsonSerializerOptions JsonSerializeCommasOptions()
        {
            return new JsonSerializerOptions { AllowTrailingCommas = true };
        }
    }

    /// <summary>
    /// Folder helpers
    /// </summary>
    public static class DirectoryUtility
    {
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// File helpers
    /// </summary>
    public static class FileUtility
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(FileUtility));

        /// <summary>
        /// Moves a file, creating the target folder and replacing a target file; a missing source is logged and skipped.
        /// </summary>
        public static void MoveFile(string sourceFilePath, string targetFilePath)
        {
            if (!File.Exists(sourceFilePath))
            {
                Logger.Info($"MoveFile: no file {sourceFilePath}");
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetFilePath)));
            File.Move(sourceFilePath, targetFilePath, true);
        }

        /// <summary>
        /// Deletes a file; a missing file is no error.
        /// </summary>
        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }
    }

    /// <summary>
    /// Extensions used across the agent
    /// </summary>
    public static class Extensions
    {
        public static long ToUnixTimeStamp(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Waits for the task and gives its result
        /// </summary>
        public static T GetAsyncResult<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }
}

namespace Torritix.SupportAssist.Client.Utilities.AddOnUtility
{
    /// <summary>
    /// Helpers for add-on scripts
    /// </summary>
    public static class ScriptUtilityProvider
    {
        public static void DeleteFiles(params string[] filePaths)
        {
            foreach (var filePath in filePaths)
                FileUtility.DeleteFile(filePath);
        }
    }
}
