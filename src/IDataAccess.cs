using Torritix.SupportAssist.Client.DomainModel;
using System.Collections.Generic;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Interface to fetch and save FileHash details
    /// </summary>
    public interface IDataAccess
    {
        /// <summary>
        /// Get the FileHash of a particular file
        /// </summary>
        /// <param name="FileName">File name</param>
        /// <returns>FileHash</returns>
        string GetFileHash(string FileName);

        /// <summary>
        /// To save the Hash details
        /// </summary>
        /// <param name="hashDetails">List of HashDetails</param>
        /// <returns>true or false</returns>
        bool SaveHashDetails(List<HashDetails> hashDetails);

        /// <summary>
        /// To save the randomSecure key
        /// </summary>
        /// <param name="key"></param>
        /// <returns>true or false</returns>
        bool SaveRandomSecureKey(string key);

        /// <summary>
        /// To export random securekey
        /// </summary>
        /// <returns>securekey</returns>
        string GetRandomSecureKey();

        /// <summary>
        /// To get HashDBdetails from the hashdetails.xml
        /// </summary>
        /// <returns>HashDBdetails</returns>
        HashDBDetails GetHashDBDetails();

        /// <summary>
        /// To save tge HashDBdetails to the hashdetails.xml
        /// </summary>
        /// <param name="hashDBDetail">HashDBDetails</param>
        /// <returns>True or false</returns>
        bool SaveHashDBDetails(HashDBDetails hashDBDetail);
    }
}
