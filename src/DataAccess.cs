/*
 * Reads and writes the policy plugin's local database: stored script-file hashes, the key used to
 * encrypt them, and a record of hash database details. Every method wraps its work in a
 * begin/commit pair on one static unit of work. On any exception it logs the message, rolls back
 * and returns a fallback (an empty string, a default object or false) instead of throwing. Because
 * the unit of work is static, all DataAccess instances share whichever one the most recent
 * constructor created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using Torritix.SupportAssist.Client.DataStore;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Utilities;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Class to handle all the Database related operation.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class DataAccess : IDataAccess
    {
        #region Properties

        /// <summary>
        /// Database file path
        /// </summary>
        private readonly string dbFilePath = "PolicyDataStore.db";


        /// <summary>
        /// Unit of work
        /// </summary>
        private static IUnitOfWork<DataAccess> UnitOfWork { get; set; }

        /// <summary>
        /// logger object to handle log messages
        /// </summary>
        private readonly ILogger _logger = LogManager.GetLogger(typeof(DataStore.UnitOfWork<DataAccess>));

        #endregion

        #region Constructor

        /// <summary>
        /// constructor of policy data Access
        /// </summary>
        public DataAccess()
        {
            // Assigning the static property replaces the unit of work for every existing instance
            // too; DependencyResolver registers this class as transient, so each resolve builds a
            // new one over the same file name.
            UnitOfWork = new DataStore.UnitOfWork<DataAccess>(dbFilePath);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Method to get File hash from DB
        /// </summary>
        /// <param name="FileName">File Name param</param>
        /// <returns>Hash of the file</returns>
        public string GetFileHash(string FileName)
        {
            HashDetails hashDetails = null;
            try
            {
                UnitOfWork.BeginTransaction();
                // Rows are matched by name without regard to case, so "AlertPolicy" and
                // "alertpolicy" find the same record.
                hashDetails = UnitOfWork.Repository<HashDetails>().Read()?.FirstOrDefault(x => x.Name.Equals(FileName, StringComparison.InvariantCultureIgnoreCase));
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception Occurred in GetFileHash: {ex.Message}");
                UnitOfWork.RollbackTransaction();
            }
            // A missing row and a failed read both end here with an empty string, so callers
            // cannot tell them apart.
            if (hashDetails != null)
                return hashDetails.Hash;
            return string.Empty;
        }

        /// <summary>
        /// GEt random Key from DB
        /// </summary>
        /// <returns>Key from DB</returns>
        public string GetRandomSecureKey()
        {
            try
            {
                UnitOfWork.BeginTransaction();
                var appSetting = UnitOfWork.Repository<AppSettings>().Read()?.FirstOrDefault();
                UnitOfWork.CommitTransaction();
                // Returns null, not an empty string, when the table has no rows; only the failure
                // path below yields an empty string.
                return appSetting?.Key;
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception Occurred in GetRandomSecureKey: {ex.Message}");
                UnitOfWork.RollbackTransaction();
            }
            return string.Empty;
        }

        /// <summary>
        /// Save Random key in the DB
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool SaveRandomSecureKey(string key)
        {
            try
            {
                var appSetting = new AppSettings { Key = key, ModifiedTime = DateTime.Now.ToUnixTimeStamp() };
                UnitOfWork.BeginTransaction();
                // Only the first settings row is ever read or changed, so the table is treated as
                // holding a single key.
                var existingKey = UnitOfWork.Repository<AppSettings>().Read()?.FirstOrDefault();
                if (existingKey != null)
                {
                    // The loaded row is changed in place with no explicit update call; the commit
                    // is the only later step, so persisting the change rests on the unit of work
                    // tracking the loaded entity.
                    existingKey.Key = appSetting.Key;
                    existingKey.ModifiedTime = appSetting.ModifiedTime;
                }
                else
                {
                    var appSettings = new List<AppSettings>();
                    appSettings.Add(appSetting);
                    UnitOfWork.Repository<AppSettings>().Create(appSettings);
                }
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception Occurred in SaveRandomSecureKey: {ex.Message}");
                UnitOfWork.RollbackTransaction();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save File details (script file)
        /// </summary>
        /// <param name="hashDetails"></param>
        /// <returns></returns>
        public bool SaveHashDetails(List<HashDetails> hashDetails)
        {
            try
            {
                // One transaction covers the whole list, so a failure on any entry also rolls back
                // the entries before it; an empty list just commits and returns true.
                UnitOfWork.BeginTransaction();
                foreach (var hashDetail in hashDetails)
                {
                    // Existing rows are found by name, ignoring case. A match is updated instead
                    // of getting a second row with the same identifier, since HashDetailsMap uses
                    // Name as an assigned key.
                    var existingValue = UnitOfWork.Repository<HashDetails>().Read()?.FirstOrDefault(x => x.Name.Equals(hashDetail.Name, StringComparison.InvariantCultureIgnoreCase));
                    if (existingValue != null)
                    {
                        existingValue.Hash = hashDetail.Hash;
                        // An updated row gets the current time, not the ModifiedTime carried by
                        // the incoming entry.
                        existingValue.ModifiedTime = DateTime.Now.ToUnixTimeStamp();
                    }
                    else
                    {
                        var hashDetailsList = new List<HashDetails>();
                        hashDetailsList.Add(hashDetail);
                        UnitOfWork.Repository<HashDetails>().Create(hashDetailsList);
                    }
                }
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception Occurred in SaveHashDetails: {ex.Message}");
                UnitOfWork.RollbackTransaction();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saving the Hash Datbase details
        /// </summary>
        /// <param name="hashDBDetail"></param>
        /// <returns></returns>
        public bool SaveHashDBDetails(HashDBDetails hashDBDetail)
        {
            try
            {
                UnitOfWork.BeginTransaction();
                // Every existing row is deleted before the new one is created, so after a
                // successful call the table holds just the given record; a failure rolls back the
                // delete too.
                var existingValue = UnitOfWork.Repository<HashDBDetails>().Read();
                if (existingValue != null && existingValue.Any())
                {
                    UnitOfWork.Repository<HashDBDetails>().Delete(existingValue);
                }
                List<HashDBDetails> hashDBDetailsList = new List<HashDBDetails>();
                hashDBDetailsList.Add(hashDBDetail);
                UnitOfWork.Repository<HashDBDetails>().Create(hashDBDetailsList);
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception Occurred in SaveHashDBDetails: {ex.Message}");
                UnitOfWork.RollbackTransaction();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method to get the DB details
        /// </summary>
        /// <returns>Stored database details, else new details with version 0</returns>
        public HashDBDetails GetHashDBDetails()
        {
            HashDBDetails hashDBDetail = null;
            try
            {
                UnitOfWork.BeginTransaction();
                hashDBDetail = UnitOfWork.Repository<HashDBDetails>().Read()?.FirstOrDefault();
                UnitOfWork.CommitTransaction();
            }
            catch (Exception ex)
            {
                _logger.Error($"Exception Occurred in GetHashDBDetails: {ex.Message}");
                UnitOfWork.RollbackTransaction();
            }

            // A missing row and a failed read both produce a new object with Version 0, so callers
            // always get a non-null result and can treat 0 as nothing stored yet.
            if (hashDBDetail == null)
            {
                hashDBDetail = new HashDBDetails();
                hashDBDetail.Version = 0;
            }
            return hashDBDetail;
        }

        #endregion
    }
}
